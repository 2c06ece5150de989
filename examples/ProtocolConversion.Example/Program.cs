/*
 * Runs a console demo of the message round trip. Each command-line argument becomes a JSON-typed
 * message, which is sent through an adapter that loops it straight back to its own handlers, where
 * a subscribed handler records it in an in-memory audit list. The same message is then serialized,
 * printed, read back and parsed as JSON. The handler must be subscribed before the first send,
 * because each iteration reads the newest audit entry.
 */
namespace ProtocolConversion.Example;

using System.Text;
using System.Text.Json;
using ProtocolConversion.Abstractions.Adapters;
using ProtocolConversion.Abstractions.Messages;
using ProtocolConversion.Abstractions.Storage;

/// <summary>In-memory adapter: whatever is sent through it is raised to its own handlers.</summary>
public sealed class InMemoryAdapter : ProtocolAdapterBase
{
    public override string Name => "memory";
    public override string Protocol => "memory";
    public override AdapterRole Role => AdapterRole.Both;

    public override Task StartAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
    public override Task StopAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;

    /// <summary>
    /// Sending only raises this adapter's own received event and awaits it, so by the time the task
    /// finishes every handler has seen the message.
    /// </summary>
    public override Task SendAsync(ConversionMessage message, CancellationToken cancellationToken = default)
        => RaiseMessageReceivedAsync(message, cancellationToken);
}

public static class Program
{
    /// <summary>Sends each argument as the JSON payload of one message and prints what comes back.</summary>
    public static async Task Main(string[] args)
    {
        // `await using` disposes the adapter when Main returns, after StopAsync has run.
        await using InMemoryAdapter adapter = new();
        List<StoredMessage> audit = [];
        adapter.MessageReceived += (message, _) =>
        {
            audit.Add(StoredMessage.From(message, MessageFlowStage.Received, "example", "memory-route"));
            return Task.CompletedTask;
        };
        await adapter.StartAsync();

        foreach (string argument in args)
        {
            ConversionMessage message = new() { SourceProtocol = adapter.Protocol, ContentType = "application/json", PayloadText = argument };
            await adapter.SendAsync(message);
            byte[] wire = ConversionMessageSerializer.Serialize(message);
            Console.WriteLine($"wire: {Encoding.UTF8.GetString(wire)}");
            ConversionMessage readBack = ConversionMessageSerializer.Deserialize(wire);
            Console.WriteLine($"read back: {readBack}");
            // The entry read here was added by the handler during this iteration's send, so its
            // stage is always Received. With no arguments the loop body never runs and the audit
            // list stays empty.
            Console.WriteLine($"stage: {audit[^1].Stage}");
            try
            {
                // If parsing throws a JsonException, as the tests show for the text null, the
                // error is printed and the loop goes on to the next argument.
                Console.WriteLine($"payload: {readBack.PayloadAsJson().ToJsonString()}");
            }
            catch (JsonException error)
            {
                Console.WriteLine($"not JSON: {error.Message}");
            }
        }

        await adapter.StopAsync();
    }
}
