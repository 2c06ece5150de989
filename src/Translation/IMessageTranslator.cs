/*
 * Defines translation: a translator turns one message into another, and a rule pairs a match test
 * with a transform and carries a name and an integer priority.
 */
namespace ProtocolConversion.Abstractions.Translation;

using ProtocolConversion.Abstractions.Messages;

/// <summary>消息转换器：接受一条消息，输出转换后的消息。</summary>
public interface IMessageTranslator
{
    string Name { get; }
    Task<ConversionMessage> TranslateAsync(ConversionMessage source, CancellationToken cancellationToken = default);
}

/// <summary>单条转换规则。规则本身是匹配条件和转换动作的载体。</summary>
public interface ITranslationRule
{
    string Name { get; }
    int Priority { get; }
    bool IsMatch(ConversionMessage message);
    Task<ConversionMessage> TranslateAsync(ConversionMessage message, CancellationToken cancellationToken = default);
}
