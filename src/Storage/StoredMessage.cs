/*
 * Defines an audit record that pairs a message snapshot with the instance, route, flow stage and
 * optional error it was saved under. From flattens a ConversionMessage into storable fields,
 * turning headers into JSON text and taking the payload array by reference. ToMessage reverses
 * this into a new ConversionMessage with case-insensitive headers, so a record can be turned back
 * into a message.
 */
namespace ProtocolConversion.Abstractions.Storage;

using System.Text.Json;
using ProtocolConversion.Abstractions.Messages;

/// <summary>持久化后的纯消息快照。</summary>
public sealed class StoredMessage
{
    /// <summary>
    /// From never sets this, so a freshly built record has Id 0.
    /// </summary>
    public long Id { get; set; }
    public string InstanceName { get; set; }
    public string RouteName { get; set; }
    public MessageFlowStage Stage { get; set; }
    public string? Error { get; set; }

    public Guid MessageId { get; set; }
    public Guid? CorrelationId { get; set; }
    public MessageDirection Direction { get; set; }
    public string SourceProtocol { get; set; } = string.Empty;
    public string? SourceEndpoint { get; set; }
    public string? TargetProtocol { get; set; }
    public string? ContentType { get; set; }
    public DateTimeOffset Timestamp { get; set; }
    /// <summary>
    /// Set when the record object is created, separate from Timestamp, which is copied from the
    /// message.
    /// </summary>
    public DateTimeOffset StoredAt { get; set; } = DateTimeOffset.UtcNow;
    /// <summary>
    /// The default "{}" turns into an empty header dictionary in ToMessage.
    /// </summary>
    public string HeadersJson { get; set; } = "{}";
    public byte[] Payload { get; set; } = [];

    public static StoredMessage From(
        ConversionMessage message,
        MessageFlowStage stage,
        string instanceName,
        string routeName,
        string? error = null) => new()
    {
        InstanceName = instanceName,
        RouteName = routeName,
        Stage = stage,
        Error = error,
        MessageId = message.MessageId,
        CorrelationId = message.CorrelationId,
        Direction = message.Direction,
        SourceProtocol = message.SourceProtocol,
        SourceEndpoint = message.SourceEndpoint,
        TargetProtocol = message.TargetProtocol,
        ContentType = message.ContentType,
        HeadersJson = JsonSerializer.Serialize(message.Headers),
        Payload = message.Payload,
        Timestamp = message.Timestamp,
    };

    public ConversionMessage ToMessage()
    {
        // Stored text "null" falls back to an empty dictionary; malformed JSON throws
        // JsonException.
        Dictionary<string, string> headers = JsonSerializer.Deserialize<Dictionary<string, string>>(HeadersJson)
                                              ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        return new ConversionMessage
        {
            MessageId = MessageId,
            CorrelationId = CorrelationId,
            Direction = Direction,
            SourceProtocol = SourceProtocol,
            SourceEndpoint = SourceEndpoint,
            TargetProtocol = TargetProtocol,
            ContentType = ContentType,
            Headers = new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase),
            Payload = Payload,
            Timestamp = Timestamp,
        };
    }
}
