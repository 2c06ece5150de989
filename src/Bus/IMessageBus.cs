/*
 * Defines a topic-based bus. Publishers post messages to a named topic, and subscribers register
 * an async handler per topic and dispose the returned handle to stop receiving.
 */
namespace ProtocolConversion.Abstractions.Bus;

using ProtocolConversion.Abstractions.Messages;

/// <summary>
/// 内部消息总线抽象 —— 以内部频道（topic）耦合 Inbound 与 Outbound 两端，
/// 使二者无需感知彼此且各自可独立配置。
/// </summary>
public interface IMessageBus : IAsyncDisposable
{
    string Name { get; }

    Task PublishAsync(string topic, ConversionMessage message, CancellationToken cancellationToken = default);

    /// <returns>取消订阅句柄</returns>
    Task<IAsyncDisposable> SubscribeAsync(
        string topic,
        Func<ConversionMessage, CancellationToken, Task> handler,
        CancellationToken cancellationToken = default);
}
