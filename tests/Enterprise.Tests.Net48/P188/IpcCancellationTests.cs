using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Threading;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Services;
using Xunit;

namespace Enterprise.Tests.P188
{
    public class IpcCancellationTests
    {
        private sealed class OtherProcess : IIpcCancelable
        {
            public IpcCancellationTokenService Service { get; } = new IpcCancellationTokenService();
            public List<string> Asked { get; } = new List<string>();

            public Task<bool> Cancel(IpcCancellationToken token)
            {
                Asked.Add(token.Id);
                return Task.FromResult(Service.Cancel(token));
            }
        }

        private sealed class Worker : IpcServiceBase
        {
            public IpcCancellationTokenSource Start(IpcCancellationToken token) => UnwrapToken(token);

            public IpcCancellationTokenService Tokens => _cancellationTokenService;
        }

        [Fact]
        public void Cancelling_the_callers_token_cancels_the_work_registered_under_it_in_the_other_process()
        {
            var other = new OtherProcess();
            using (var cts = new CancellationTokenSource())
            using (var registration = new IpcCancellationTokenService().Create(cts.Token, () => other))
            using (var work = other.Service.Create(registration.Token))
            {
                var workToken = work.Token;
                Assert.False(workToken.IsCancellationRequested);

                cts.Cancel();

                Assert.Equal(new[] { registration.Token.Id }, other.Asked);
                Assert.True(workToken.IsCancellationRequested);
                Assert.False(other.Service.Cancel(registration.Token));
            }
        }

        [Fact]
        public void An_uncancellable_token_travels_as_none_and_its_work_cannot_be_cancelled()
        {
            var registration = new IpcCancellationTokenService().Create(CancellationToken.None, () => throw new InvalidOperationException());
            Assert.Same(IpcCancellationToken.None, registration.Token);
            registration.Dispose();

            var worker = new Worker();
            using (var work = worker.Start(IpcCancellationToken.None))
            {
                Assert.Equal(CancellationToken.None, work.Token);
            }
        }

        [Fact]
        public void A_none_token_received_from_the_other_process_still_gets_no_cancellable_source()
        {
            var worker = new Worker();
            using (var work = worker.Start(new IpcCancellationToken { Id = IpcCancellationToken.NoneTokenId }))
            {
                Assert.Equal(CancellationToken.None, work.Token);
            }
        }

        [Fact]
        public void Finished_work_is_no_longer_cancellable()
        {
            var worker = new Worker();
            var token = new IpcCancellationToken { Id = "job-1" };
            var work = worker.Start(token);

            work.Dispose();
            work.Dispose();

            Assert.False(worker.Tokens.Cancel(token));
        }

        [Fact]
        public async Task A_task_left_running_hands_its_failure_to_the_error_handler()
        {
            var failed = new TaskCompletionSource<Exception>();

            Task.Run(() => throw new InvalidOperationException("lost")).DoNotAwait(failed.SetResult);

            Assert.Equal("lost", (await failed.Task).Message);
        }
    }
}
