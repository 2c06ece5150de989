/*
 * Leaves naming, lifecycle and sending to subclasses. It supplies a helper that passes a received
 * message to each MessageReceived subscriber in turn, awaiting one before calling the next.
 */
namespace ProtocolConversion.Abstractions.Adapters;

using ProtocolConversion.Abstractions.Messages;

/// <summary>协议适配器基类：统一消息事件语义。</summary>
public abstract class ProtocolAdapterBase : IProtocolAdapter
{
    public abstract string Name { get; }
    public abstract string Protocol { get; }
    public abstract AdapterRole Role { get; }

    public event Func<ConversionMessage, CancellationToken, Task>? MessageReceived;

    public abstract Task StartAsync(CancellationToken cancellationToken = default);
    public abstract Task StopAsync(CancellationToken cancellationToken = default);
    public abstract Task SendAsync(ConversionMessage message, CancellationToken cancellationToken = default);

    protected async Task RaiseMessageReceivedAsync(ConversionMessage message, CancellationToken cancellationToken)
    {
        // Reads the event into a local first, so an unsubscribe on another thread cannot clear it
        // between the null check and the loop.
        Func<ConversionMessage, CancellationToken, Task>? handler = MessageReceived;
        if (handler is null) return;

        // Walks the invocation list because invoking a multicast Func returning Task directly
        // would give back only the last handler's task. Here the handlers are awaited in
        // subscription order, and an exception from one skips the ones after it.
        foreach (Func<ConversionMessage, CancellationToken, Task> item in handler.GetInvocationList())
        {
            await item(message, cancellationToken).ConfigureAwait(false);
        }
    }

    public virtual ValueTask DisposeAsync()
    {
        GC.SuppressFinalize(this);
        return ValueTask.CompletedTask;
    }
}
