/*
 * Pins down ConversionMessage's helpers: case-insensitive header lookup, a deep copy through
 * Clone, a payload swap through WithPayload that shares the caller's array, and parsing of the
 * payload text as a JSON object.
 */
namespace ProtocolConversion.Abstractions.Tests;

using System.Text;
using System.Text.Json;
using ProtocolConversion.Abstractions.Messages;

public class ConversionMessageTests
{
    [Fact]
    public void HeaderSetWithOneCaseIsFoundWithAnother()
    {
        ConversionMessage message = new();
        message.SetHeader("Content-Type", "application/json");

        Assert.Equal("application/json", message.GetHeader("content-type"));
        Assert.True(message.HasHeader("CONTENT-TYPE"));
        // A missing header yields null rather than throwing.
        Assert.Null(message.GetHeader("missing"));
    }

    [Fact]
    public void CloneCopiesHeadersAndPayloadAndKeepsMessageId()
    {
        ConversionMessage original = new() { PayloadText = "abc" };
        original.SetHeader("key", "original");

        ConversionMessage clone = original.Clone();
        // KEY replaces key in the clone, so the cloned headers keep case-insensitive lookup; the
        // checks after this show the original's header and bytes are untouched.
        clone.SetHeader("KEY", "changed");
        clone.Payload[0] = (byte)'x';

        Assert.Equal(original.MessageId, clone.MessageId);
        Assert.Equal("changed", clone.GetHeader("key"));
        Assert.Equal("original", original.GetHeader("key"));
        Assert.Equal("abc", original.PayloadText);
    }

    [Fact]
    public void WithPayloadStoresTheArrayAsIsAndKeepsContentTypeWhenNull()
    {
        ConversionMessage original = new() { ContentType = "text/plain", PayloadText = "old" };
        byte[] payload = Encoding.UTF8.GetBytes("new");

        ConversionMessage kept = original.WithPayload(payload);
        ConversionMessage replaced = original.WithPayload(payload, "application/json");

        // Unlike Clone, WithPayload keeps the same array, so later writes to payload would show
        // through kept.
        Assert.Same(payload, kept.Payload);
        Assert.Equal("text/plain", kept.ContentType);
        Assert.Equal("application/json", replaced.ContentType);
        // WithPayload returns a new message; the original keeps its own text.
        Assert.Equal("old", original.PayloadText);
    }

    [Fact]
    public void PayloadAsJsonParsesObjectsAndThrowsForNull()
    {
        Assert.Equal(21.5, new ConversionMessage { PayloadText = "{\"temp\":21.5}" }.PayloadAsJson()["temp"]!.GetValue<double>());
        // The text null is valid JSON but yields no node, and PayloadAsJson is expected to throw
        // JsonException rather than return null.
        Assert.Throws<JsonException>(() => new ConversionMessage { PayloadText = "null" }.PayloadAsJson());
    }
}
