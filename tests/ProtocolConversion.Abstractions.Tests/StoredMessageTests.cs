/*
 * Checks that StoredMessage records a message along with its instance, route, stage and error, and
 * that ToMessage rebuilds the message, headers included. A second test covers stored header text
 * that is the JSON literal null.
 */
namespace ProtocolConversion.Abstractions.Tests;

using ProtocolConversion.Abstractions.Messages;
using ProtocolConversion.Abstractions.Storage;

public class StoredMessageTests
{
    [Fact]
    public void FromThenToMessageGivesTheMessageBack()
    {
        ConversionMessage message = new()
        {
            CorrelationId = Guid.NewGuid(),
            Direction = MessageDirection.Outbound,
            SourceProtocol = "mqtt",
            TargetProtocol = "http",
            ContentType = "text/plain",
            PayloadText = "hello",
        };
        message.SetHeader("Trace-Id", "42");

        // The trailing boom becomes Error, and the tuple assertion checks all four bookkeeping
        // values in one comparison.
        StoredMessage stored = StoredMessage.From(message, MessageFlowStage.Failed, "instance", "route", "boom");
        ConversionMessage back = stored.ToMessage();

        Assert.Equal(("instance", "route", MessageFlowStage.Failed, "boom"), (stored.InstanceName, stored.RouteName, stored.Stage, stored.Error));
        Assert.Equal(message.MessageId, back.MessageId);
        Assert.Equal(message.CorrelationId, back.CorrelationId);
        Assert.Equal(MessageDirection.Outbound, back.Direction);
        Assert.Equal("mqtt", back.SourceProtocol);
        Assert.Equal("http", back.TargetProtocol);
        Assert.Equal("text/plain", back.ContentType);
        Assert.Equal("hello", back.PayloadText);
        Assert.Equal(message.Timestamp, back.Timestamp);
        // The header was set as Trace-Id, so finding it as trace-id shows the rebuilt message
        // keeps case-insensitive lookup.
        Assert.Equal("42", back.GetHeader("trace-id"));
    }

    [Fact]
    public void NullHeadersJsonGivesEmptyHeaders()
    {
        // No message fields are set; only the header text matters, and the JSON null must give an
        // empty header collection rather than null or an exception.
        StoredMessage stored = new() { InstanceName = "instance", RouteName = "route", HeadersJson = "null" };

        Assert.Empty(stored.ToMessage().Headers);
    }
}
