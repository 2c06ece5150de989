/*
 * Defines a protocol adapter: it is started and stopped explicitly, takes outgoing messages
 * through SendAsync, and hands incoming ones to subscribers of the async MessageReceived event.
 */
namespace ProtocolConversion.Abstractions.Adapters;

using ProtocolConversion.Abstractions.Messages;

/// <summary>
/// 协议适配器抽象。入向与出向协议端都统一表达为 ConversionMessage。
/// </summary>
public interface IProtocolAdapter : IAsyncDisposable
{
    string Name { get; }
    string Protocol { get; }
    AdapterRole Role { get; }

    event Func<ConversionMessage, CancellationToken, Task>? MessageReceived;

    Task StartAsync(CancellationToken cancellationToken = default);
    Task StopAsync(CancellationToken cancellationToken = default);
    Task SendAsync(ConversionMessage message, CancellationToken cancellationToken = default);
}
