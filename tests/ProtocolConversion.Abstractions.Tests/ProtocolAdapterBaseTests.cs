/*
 * Exercises the event raising in ProtocolAdapterBase through a minimal adapter whose ReceiveAsync
 * exposes the protected raise method. The tests fix three rules. Handlers run in subscription
 * order, each awaited before the next starts. An exception from a handler ends the raise and
 * reaches the awaiting caller. Raising with no subscribers completes normally.
 */
namespace ProtocolConversion.Abstractions.Tests;

using ProtocolConversion.Abstractions.Adapters;
using ProtocolConversion.Abstractions.Messages;

public class ProtocolAdapterBaseTests
{
    private sealed class TestAdapter : ProtocolAdapterBase
    {
        public override string Name => "test";
        public override string Protocol => "test";
        public override AdapterRole Role => AdapterRole.Inbound;

        public override Task StartAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
        public override Task StopAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
        public override Task SendAsync(ConversionMessage message, CancellationToken cancellationToken = default) => Task.CompletedTask;

        /// <summary>
        /// Public wrapper so the tests can reach the protected raise method; a
        /// CancellationToken.None token is passed because these handlers ignore it.
        /// </summary>
        public Task ReceiveAsync(ConversionMessage message) => RaiseMessageReceivedAsync(message, CancellationToken.None);
    }

    [Fact]
    public async Task HandlersRunInSubscriptionOrderEachAwaitedBeforeTheNext()
    {
        TestAdapter adapter = new();
        ConversionMessage message = new();
        List<string> calls = [];
        adapter.MessageReceived += async (received, _) =>
        {
            Assert.Same(message, received);
            // If both handlers were started together, the 50 ms delay would let the second finish
            // first; the expected order first, second holds only because each handler is awaited
            // before the next.
            await Task.Delay(50);
            calls.Add("first");
        };
        adapter.MessageReceived += (_, _) =>
        {
            calls.Add("second");
            return Task.CompletedTask;
        };

        await adapter.ReceiveAsync(message);

        Assert.Equal(["first", "second"], calls);
    }

    [Fact]
    public async Task ThrowingHandlerStopsTheRestAndReachesTheCaller()
    {
        TestAdapter adapter = new();
        bool laterRan = false;
        adapter.MessageReceived += async (_, _) =>
        {
            // Yielding first makes the throw happen after an await, so the exception travels
            // through the returned task rather than out of the call itself.
            await Task.Yield();
            throw new InvalidOperationException("boom");
        };
        adapter.MessageReceived += (_, _) =>
        {
            laterRan = true;
            return Task.CompletedTask;
        };

        InvalidOperationException error = await Assert.ThrowsAsync<InvalidOperationException>(() => adapter.ReceiveAsync(new ConversionMessage()));

        Assert.Equal("boom", error.Message);
        // The second handler never ran, so a failing handler stops the rest.
        Assert.False(laterRan);
    }

    [Fact]
    public async Task RaiseWithNoHandlerCompletes()
    {
        // There are no subscribers; the test passes simply by this await completing without an
        // exception.
        await new TestAdapter().ReceiveAsync(new ConversionMessage());
    }
}
