/*
 * Checks the serializer's byte format, both by round trips and by reading the raw JSON it writes.
 * One test expects every field of a fully filled message to come back. Another inspects how values
 * are spelled on the wire. A third feeds hand-written JSON to see how an unrecognized enum name is
 * read.
 */
namespace ProtocolConversion.Abstractions.Tests;

using System.Text;
using System.Text.Json;
using ProtocolConversion.Abstractions.Messages;

public class ConversionMessageSerializerTests
{
    [Fact]
    public void SerializeThenDeserializeGivesBackEveryField()
    {
        ConversionMessage message = new()
        {
            CorrelationId = Guid.NewGuid(),
            Direction = MessageDirection.Outbound,
            SourceProtocol = "mqtt",
            SourceEndpoint = "sensors/1",
            TargetProtocol = "http",
            ContentType = "application/json",
            PayloadText = "{\"temp\":21.5}",
            Timestamp = new DateTimeOffset(2026, 12, 13, 10, 0, 0, TimeSpan.FromHours(8)),
        };
        // The header is set in mixed case and later looked up as trace-id, so the round trip must
        // keep case-insensitive lookup.
        message.SetHeader("Trace-Id", "42");

        ConversionMessage back = ConversionMessageSerializer.Deserialize(ConversionMessageSerializer.Serialize(message));

        // MessageId is never assigned, so this compares the generated id and requires it to travel
        // on the wire.
        Assert.Equal(message.MessageId, back.MessageId);
        Assert.Equal(message.CorrelationId, back.CorrelationId);
        Assert.Equal(MessageDirection.Outbound, back.Direction);
        Assert.Equal("mqtt", back.SourceProtocol);
        Assert.Equal("sensors/1", back.SourceEndpoint);
        Assert.Equal("http", back.TargetProtocol);
        Assert.Equal("application/json", back.ContentType);
        Assert.Equal("42", back.GetHeader("trace-id"));
        Assert.Equal(message.Payload, back.Payload);
        // The timestamp carries a +08:00 offset, but DateTimeOffset equality compares only the
        // instant, so a value read back in UTC would also pass.
        Assert.Equal(message.Timestamp, back.Timestamp);
    }

    [Fact]
    public void DirectionTravelsByNameAndPayloadAsBase64()
    {
        ConversionMessage message = new() { Direction = MessageDirection.Outbound, PayloadText = "hi" };

        using JsonDocument wire = JsonDocument.Parse(ConversionMessageSerializer.Serialize(message));

        Assert.Equal("Outbound", wire.RootElement.GetProperty("direction").GetString());
        // The expected text is computed with Convert rather than written out, so the test only
        // fixes that payload bytes are written as standard base64.
        Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes("hi")), wire.RootElement.GetProperty("payload").GetString());
    }

    [Fact]
    public void UnknownDirectionNameReadsBackAsInbound()
    {
        // The JSON has no other properties, so the read must tolerate absent fields, and an
        // unknown direction name falls back to Inbound instead of failing.
        ConversionMessage back = ConversionMessageSerializer.Deserialize(Encoding.UTF8.GetBytes("{\"direction\":\"Sideways\"}"));

        Assert.Equal(MessageDirection.Inbound, back.Direction);
    }
}
