namespace ProtocolConversion.Abstractions.Messages;

/// <summary>框架约定的消息头常量。</summary>
public static class ConversionHeaders
{
    /// <summary>出向最终失败后写入原始消息，RPC 入向可将其中的协议错误码转换为响应错误码。</summary>
    public const string ErrorReply = "conversion.error";
}
