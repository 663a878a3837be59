using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.Session;
using UiPath.Session.Internals;
using Xunit;

namespace Enterprise.Tests.P295
{
    public class NetworkUnreachableRetryTests
    {
        private sealed class ListLogger : ILogger
        {
            public List<string> Lines { get; } = new();
            public IDisposable BeginScope<TState>(TState state) => null;
            public bool IsEnabled(LogLevel logLevel) => true;
            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) => Lines.Add(formatter(state, exception));
        }

        public NetworkUnreachableRetryTests() => NetworkUnreachableRetry.BaseDelay = TimeSpan.Zero;

        [Fact]
        public async Task Unreachable_network_failures_are_retried_until_the_logon_goes_through()
        {
            var log = new ListLogger();
            var failures = new Queue<Exception>(new Exception[] { new Win32Exception(1231), new NetworkUnreachableException("down") });

            var result = await NetworkUnreachableRetry.ExecuteAsync(_ => failures.Count > 0 ? throw failures.Dequeue() : Task.FromResult(42), log, CancellationToken.None);

            Assert.Equal(42, result);
            Assert.Matches(@"^Logon retry \(Lsa\): succeeded True after 2 failure\(s\) in \d+ ms, last failure NetworkUnreachableException$", Assert.Single(log.Lines));
        }

        [Fact]
        public async Task Other_failures_pass_through_on_the_first_try_and_nothing_is_reported()
        {
            var log = new ListLogger();
            var calls = 0;

            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => NetworkUnreachableRetry.ExecuteAsync<int>(_ => { calls++; throw new UnauthorizedAccessException(); }, log, CancellationToken.None));

            Assert.Equal(1, calls);
            Assert.Empty(log.Lines);
        }

        [Fact]
        public async Task Retrying_gives_up_after_the_last_attempt()
        {
            var log = new ListLogger();
            var calls = 0;
            // The error can come wrapped, as an HRESULT.
            var wrapped = new InvalidOperationException("logon failed", new System.Runtime.InteropServices.COMException("lsa", unchecked((int)0x800704CF)));

            await Assert.ThrowsAsync<InvalidOperationException>(() => NetworkUnreachableRetry.ExecuteAsync<int>(_ => { calls++; throw wrapped; }, log, CancellationToken.None));

            Assert.Equal(NetworkUnreachableRetry.MaxAttempts, calls);
            Assert.Contains($"succeeded False after {NetworkUnreachableRetry.MaxAttempts} failure(s)", Assert.Single(log.Lines));
        }
    }
}
