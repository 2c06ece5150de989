/*
 * Holds filter and paging criteria for IMessageStore.QueryAsync; each filter field is nullable,
 * and Skip and Take describe the page wanted.
 */
namespace ProtocolConversion.Abstractions.Storage;

using ProtocolConversion.Abstractions.Messages;

/// <summary>消息检索条件。</summary>
public sealed class MessageQuery
{
    public string? InstanceName { get; set; }
    public string? RouteName { get; set; }
    public Guid? MessageId { get; set; }
    public Guid? CorrelationId { get; set; }
    public MessageFlowStage? Stage { get; set; }
    public string? SourceProtocol { get; set; }
    public DateTimeOffset? From { get; set; }
    public DateTimeOffset? To { get; set; }
    public int Skip { get; set; }
    /// <summary>
    /// Page size defaults to 100, and Skip starts at 0.
    /// </summary>
    public int Take { get; set; } = 100;
}
