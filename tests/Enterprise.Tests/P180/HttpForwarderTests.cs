using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P017;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.SubscriberForwarders.Sql.Http;
using Xunit;

namespace Enterprise.Tests.P180
{
    public class HttpForwarderTests
    {
        /// <summary>The receiving service: answers each post with the next status of its list (then 200) and keeps the posted ledger ids.</summary>
        private sealed class Receiver : HttpMessageHandler
        {
            private readonly Queue<HttpStatusCode> _statuses;
            public List<(string Path, long[] Ids, HttpStatusCode Status)> Posts { get; } = new List<(string, long[], HttpStatusCode)>();

            public Receiver(params HttpStatusCode[] statuses) => _statuses = new Queue<HttpStatusCode>(statuses);

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                using var body = JsonDocument.Parse(await request.Content.ReadAsStringAsync(cancellationToken));
                var status = _statuses.Count > 0 ? _statuses.Dequeue() : HttpStatusCode.OK;
                Posts.Add((request.RequestUri.AbsolutePath, body.RootElement.EnumerateArray().Select(e => e.GetProperty("ledgerId").GetInt64()).ToArray(), status));
                return new HttpResponseMessage(status);
            }
        }

        private static void Clients(IServiceCollection services, Receiver receiver) =>
            services.AddHttpClient("ledger-sink", c => c.BaseAddress = new Uri("http://sink.local/")).ConfigurePrimaryHttpMessageHandler(() => receiver);

        [Fact]
        public async Task The_subscriber_posts_the_ledger_entries_to_the_configured_api_and_acks_them()
        {
            var queue = new LedgerQueue(LedgerQueue.Row(1, "a", "{}"), LedgerQueue.Row(2, "b", "{}"));
            var receiver = new Receiver();
            var services = queue.Services("HttpForwarder");
            Clients(services, receiver);
            services.Configure<LedgerHttpOptions>("HttpForwarder", o => (o.ClientName, o.Api) = ("ledger-sink", "api/ledger/events"));
            using var provider = services.BuildServiceProvider();
            using var forwarder = ActivatorUtilities.CreateInstance<LedgerSqlSubscriberHttpForwarder>(provider);

            Assert.Equal(new long[] { 1, 2 }, await queue.ForwardAsync(forwarder));

            var post = Assert.Single(receiver.Posts);
            Assert.Equal("/api/ledger/events", post.Path);
            Assert.Equal(new long[] { 1, 2 }, post.Ids);
        }

        [Fact]
        public async Task Messages_go_in_batches_of_the_size_limit_a_server_error_is_retried_and_a_refused_batch_is_left_out()
        {
            var receiver = new Receiver(HttpStatusCode.ServiceUnavailable, HttpStatusCode.OK, HttpStatusCode.BadRequest);
            var services = new ServiceCollection();
            Clients(services, receiver);
            using var provider = services.BuildServiceProvider();
            var options = new LedgerHttpOptions { ClientName = "ledger-sink", Api = "api/ledger/events", BatchSizeLimit = 10, HttpRetryCount = 1 };
            var forwarder = new HttpLedgerForwarder("c", options, provider.GetRequiredService<IHttpClientFactory>(), NullLogger.Instance, new LedgerQueue());

            var sent = await forwarder.SendMessagesAsync(new[] { 1, 2, 3 }.Select(i => new LedgerMessage { Entity = LedgerQueue.Row(i, "a", "\"ab\"") }));

            Assert.Equal(new long[] { 1, 2 }, sent);
            Assert.Equal(new[] { "1,2:503", "1,2:200", "3:400" }, receiver.Posts.Select(p => string.Join(",", p.Ids) + ":" + (int)p.Status));
        }
    }
}
