using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Service.Core;
using UiPath.Service.Messages;
using Xunit;

namespace Enterprise.Tests.P332
{
    public class MessageDispatcherTests
    {
        private sealed class Ping : IMessage { }
        private sealed class DerivedQuestion : Question { }
        private class Question : ResponseMessage<string> { }
        private sealed class Failing : IMessage { }

        private sealed class Handler
        {
            public int PingThread;
            public int Pings;

            [MessageHandler]
            public Task OnPing(Ping message, CancellationToken ct)
            {
                PingThread = Environment.CurrentManagedThreadId;
                Pings++;
                return Task.CompletedTask;
            }

            [MessageHandler]
            private Task OnQuestion(Question message, CancellationToken ct)
            {
                message.Response = "answer";
                return Task.CompletedTask;
            }

            [MessageHandler]
            public Task OnFailing(Failing message, CancellationToken ct) => throw new InvalidOperationException("handler failed");
        }

        private sealed class BadHandler
        {
            [MessageHandler]
            public void Wrong(Ping message) { }
        }

        private sealed class HostedHandler : MessageHandler
        {
            public bool Seen;
            public HostedHandler(IMessageDispatcher dispatcher) : base(dispatcher) { }

            [MessageHandler]
            public Task OnPing(Ping message, CancellationToken ct)
            {
                Seen = true;
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task Messages_ReachTheirHandlersOnTheDispatcherThread_ByExactType()
        {
            var dispatcher = new MessageDispatcher();
            try
            {
                var handler = new Handler();
                Assert.True(dispatcher.RegisterHandler(handler));
                Assert.False(dispatcher.RegisterHandler(handler));

                await dispatcher.DispatchMessage(new Ping());
                var dispatcherThread = await dispatcher.Run(() => Environment.CurrentManagedThreadId);
                Assert.Equal(1, handler.Pings);
                Assert.Equal(dispatcherThread, handler.PingThread);
                Assert.NotEqual(Environment.CurrentManagedThreadId, dispatcherThread);

                Assert.Equal("answer", await dispatcher.GetResponse(new Question()));
                // A handler of the base type never sees derived messages.
                Assert.Null(await dispatcher.GetResponse(new DerivedQuestion()));

                var error = await Assert.ThrowsAsync<InvalidOperationException>(() => dispatcher.DispatchMessage(new Failing()));
                Assert.Equal("handler failed", error.Message);

                Assert.True(dispatcher.UnregisterHandler(handler));
                Assert.False(dispatcher.UnregisterHandler(handler));
                await dispatcher.DispatchMessage(new Ping());
                Assert.Equal(1, handler.Pings);
            }
            finally
            {
                dispatcher.Shutdown();
            }
        }

        [Fact]
        public async Task RegisterRejectsWrongSignatures_AndShutdownStopsDispatching()
        {
            var dispatcher = new MessageDispatcher();
            // Both refusals are thrown by the calls themselves, not by the tasks they return.
            void Dispatch(IMessage message) => dispatcher.DispatchMessage(message);
            void Run() => dispatcher.Run(() => { });
            Assert.Throws<NotSupportedException>(() => dispatcher.RegisterHandler(new BadHandler()));
            Assert.Throws<ArgumentNullException>(() => Dispatch(null));

            // From the dispatcher's own thread Shutdown is refused.
            var refused = await dispatcher.Run(() =>
            {
                try { dispatcher.Shutdown(); return false; }
                catch (NotSupportedException) { return true; }
            });
            Assert.True(refused);

            dispatcher.Shutdown();
            Assert.True(dispatcher.ShutdownToken.IsCancellationRequested);
            Assert.Throws<NotSupportedException>(() => dispatcher.Shutdown());
            Assert.Throws<NotSupportedException>(() => Dispatch(new Ping()));
            Assert.Throws<NotSupportedException>(Run);
        }

        [Fact]
        public async Task MessageHandler_RegistersWhenStarted_AndRunSafeSwallowsErrors()
        {
            var dispatcher = new MessageDispatcher();
            try
            {
                var handler = new HostedHandler(dispatcher);
                await handler.StartAsync(CancellationToken.None);
                await dispatcher.DispatchMessage(new Ping());
                Assert.True(handler.Seen);

                await dispatcher.RunSafe((Action)(() => throw new InvalidOperationException("ignored")));
                await dispatcher.RunSafe(async () => { await Task.Yield(); throw new InvalidOperationException("ignored"); });
            }
            finally
            {
                dispatcher.Shutdown();
            }
        }
    }
}
