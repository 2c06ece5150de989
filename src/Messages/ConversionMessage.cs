/*
 * Defines the protocol-neutral message passed between adapters, the bus and translators. It
 * carries ids, direction, source and target protocol, content type, case-insensitive headers and a
 * raw byte payload. Clone copies the header dictionary and the payload array, so the copy can be
 * changed without touching the original; WithPayload builds on Clone but then swaps in the
 * caller's array.
 */
namespace ProtocolConversion.Abstractions.Messages;

using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

/// <summary>协议转换契约纯消息：包含与具体协议无关的载荷、元数据和头信息。</summary>
public sealed class ConversionMessage
{
    public Guid MessageId { get; set; } = Guid.NewGuid();
    public Guid? CorrelationId { get; set; }
    public MessageDirection Direction { get; set; } = MessageDirection.Inbound;
    public string SourceProtocol { get; set; } = string.Empty;
    public string? SourceEndpoint { get; set; }
    public string? TargetProtocol { get; set; }
    public string? ContentType { get; set; }
    /// <summary>
    /// Names match regardless of case, so "Content-Type" and "content-type" are one entry; a
    /// dictionary assigned from outside keeps whatever comparer it was built with.
    /// </summary>
    public IDictionary<string, string> Headers { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    public byte[] Payload { get; set; } = [];
    public DateTimeOffset Timestamp { get; set; } = DateTimeOffset.UtcNow;

    [JsonIgnore]
    public string PayloadText
    {
        // Decodes the bytes as UTF-8; an empty payload returns an empty string without calling the
        // decoder.
        get => Payload.Length == 0 ? string.Empty : Encoding.UTF8.GetString(Payload);
        // Null or empty text stores a zero-length array, so this setter never leaves Payload null.
        set => Payload = string.IsNullOrEmpty(value) ? [] : Encoding.UTF8.GetBytes(value);
    }

    public string? GetHeader(string name) => Headers.TryGetValue(name, out string? value) ? value : null;

    /// <summary>
    /// Overwrites any existing value under the same name instead of throwing on a duplicate.
    /// </summary>
    public void SetHeader(string name, string value) => Headers[name] = value;

    public bool HasHeader(string name) => Headers.ContainsKey(name);

    /// <summary>
    /// MessageId and Timestamp are kept, so the clone still identifies as the same message.
    /// </summary>
    public ConversionMessage Clone() => new()
    {
        MessageId = MessageId,
        CorrelationId = CorrelationId,
        Direction = Direction,
        SourceProtocol = SourceProtocol,
        SourceEndpoint = SourceEndpoint,
        TargetProtocol = TargetProtocol,
        ContentType = ContentType,
        Headers = new Dictionary<string, string>(Headers, StringComparer.OrdinalIgnoreCase),
        Payload = (byte[])Payload.Clone(),
        Timestamp = Timestamp,
    };

    public ConversionMessage WithPayload(byte[] payload, string? contentType = null)
    {
        ConversionMessage clone = Clone();
        // The given array is stored as-is, not copied, so later changes to it show in the clone.
        clone.Payload = payload;
        if (contentType is not null) clone.ContentType = contentType;
        return clone;
    }

    /// <summary>
    /// Throws JsonException for an empty or malformed payload; a payload of literal null parses to
    /// null and is reported the same way.
    /// </summary>
    public JsonNode PayloadAsJson() => JsonNode.Parse(Payload)
                                      ?? throw new JsonException("消息负载不是有效的 JSON。");

    /// <summary>
    /// A missing TargetProtocol prints as "-", e.g. "&lt;id&gt; Inbound A-&gt;- (0 bytes)".
    /// </summary>
    public override string ToString() => $"{MessageId} {Direction} {SourceProtocol}->{TargetProtocol ?? "-"} ({Payload.Length} bytes)";
}
