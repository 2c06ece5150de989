/*
 * Tells whether a message is travelling inbound or outbound.
 */
namespace ProtocolConversion.Abstractions.Messages;

/// <summary>消息方向。</summary>
public enum MessageDirection
{
    Inbound,
    Outbound,
}
