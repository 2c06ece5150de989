/*
 * Marks the point in the conversion flow at which a message was recorded.
 */
namespace ProtocolConversion.Abstractions.Messages;

/// <summary>记录转换流程中的一个节点。</summary>
public enum MessageFlowStage
{
    Received,
    Translated,
    Sent,
    Failed,
}
