/*
 * Converts ConversionMessage to and from UTF-8 JSON through a private DTO, so the JSON shape is
 * set here rather than by the message class. Serialize copies the message into the DTO and writes
 * it. Deserialize reads the DTO back and maps it into a new message, tolerating some loose input
 * such as odd casing or an unknown direction.
 */
namespace ProtocolConversion.Abstractions.Messages;

using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>纯消息序列化辅助类。</summary>
public static class ConversionMessageSerializer
{
    /// <summary>
    /// Writes camelCase names and leaves out null optional fields such as correlationId; on read,
    /// "MessageId" and "messageId" both bind.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    public static byte[] Serialize(ConversionMessage message)
    {
        return JsonSerializer.SerializeToUtf8Bytes(new MessageDto(message), Options);
    }

    public static ConversionMessage Deserialize(byte[] data)
    {
        // A JSON literal null yields no DTO, and that case is raised as JsonException rather than
        // returned.
        MessageDto dto = JsonSerializer.Deserialize<MessageDto>(data, Options)
                          ?? throw new JsonException("无法反序列化消息。");
        return dto.ToMessage();
    }

    private sealed class MessageDto
    {
        /// <summary>
        /// No new id or current time is generated here, so fields absent from the JSON come back as
        /// type defaults.
        /// </summary>
        public Guid MessageId { get; set; }
        public Guid? CorrelationId { get; set; }
        /// <summary>
        /// Direction is carried as its member name, e.g. "Outbound", not as a number.
        /// </summary>
        public string Direction { get; set; } = nameof(MessageDirection.Inbound);
        public string SourceProtocol { get; set; } = string.Empty;
        public string? SourceEndpoint { get; set; }
        public string? TargetProtocol { get; set; }
        public string? ContentType { get; set; }
        public Dictionary<string, string> Headers { get; set; } = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Base64 text, since JSON has no byte type; bytes 01 02 03 become "AQID".
        /// </summary>
        public string Payload { get; set; } = string.Empty;
        public DateTimeOffset Timestamp { get; set; }

        /// <summary>
        /// Parameterless constructor used by the deserializer.
        /// </summary>
        public MessageDto()
        {
        }

        public MessageDto(ConversionMessage message)
        {
            MessageId = message.MessageId;
            CorrelationId = message.CorrelationId;
            Direction = message.Direction.ToString();
            SourceProtocol = message.SourceProtocol;
            SourceEndpoint = message.SourceEndpoint;
            TargetProtocol = message.TargetProtocol;
            ContentType = message.ContentType;
            Headers = new Dictionary<string, string>(message.Headers, StringComparer.OrdinalIgnoreCase);
            Payload = Convert.ToBase64String(message.Payload);
            Timestamp = message.Timestamp;
        }

        public ConversionMessage ToMessage() => new()
        {
            MessageId = MessageId,
            CorrelationId = CorrelationId,
            Direction = Enum.TryParse(Direction, true, out MessageDirection parsed)
                ? parsed
                : MessageDirection.Inbound,
            SourceProtocol = SourceProtocol,
            SourceEndpoint = SourceEndpoint,
            TargetProtocol = TargetProtocol,
            ContentType = ContentType,
            Headers = new Dictionary<string, string>(Headers, StringComparer.OrdinalIgnoreCase),
            Payload = string.IsNullOrEmpty(Payload) ? [] : Convert.FromBase64String(Payload),
            Timestamp = Timestamp,
        };
    }
}
