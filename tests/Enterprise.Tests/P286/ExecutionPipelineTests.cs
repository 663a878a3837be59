using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DataAccess.Ledger;
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Model;
using Enterprise.Tests.P104;
using Enterprise.Tests.P277;
using Enterprise.Tests.P297;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.SQL.Client;
using UiPath.Orchestrator.Web.Client20191.Models;
using UiPath.Orchestrator.Webhook.Client;
using UiPath.Orchestrator.Webhooks.Serialization;
using UiPath.WebhookService.Domain;
using UiPath.WebhookService.ExecutionPipeline;
using UiPath.WebhookService.ExecutionPipeline.Interfaces;
using UiPath.WebhookService.Health;
using UiPath.WebhookService.Model;
using UiPath.WebhookService.Telemetry;
using Xunit;

namespace Enterprise.Tests.P286
{
    /// <summary>
    /// Part 286: the webhook service's pipeline: subscribers from the server (filtered, cached),
    /// the bounded event buffer, signed deliveries with retries, the per-subscriber circuit breaker,
    /// and the service's start, from ledger events on Redis to the subscribers' endpoints.
    /// </summary>
    // The service's host takes its ledger subscriber from LedgerFactory's one static provider, which
    // P104's tests replace (ConfigureLedgerDatabase with no ledger types): so it runs in their collection.
    [Collection("P104 ledger")]
    public class ExecutionPipelineTests
    {
        private static IOptions<WebhookServiceConfig> Config(Action<WebhookServiceConfig> set = null)
        {
            var config = new WebhookServiceConfig { RetryAfter = new[] { TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero }, MaxRetryRequests = 2 };
            set?.Invoke(config);
            return Options.Create(config);
        }

        private static WebhookEvent Event(int tenantId = 3, string type = "job.created") =>
            new WebhookEvent(new EventDto { Type = type, EventId = "e1", TenantId = tenantId, Timestamp = DateTime.UtcNow },
                new WebhookEventTelemetry("e1", "sub", type, new NullTelemetryRecorder(), new ServiceHealthDto()));

        private sealed class Recorder : HttpMessageHandler
        {
            public readonly List<(HttpRequestMessage Request, string Body)> Requests = new List<(HttpRequestMessage, string)>();
            public Func<int, HttpStatusCode> Status = _ => HttpStatusCode.OK;

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
            {
                var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(ct);
                lock (Requests) Requests.Add((request, body));
                return new HttpResponseMessage(Status(Requests.Count)) { RequestMessage = request };
            }
        }

        private static (PollyWebhookRequestExecutor Executor, NullWebhookRequestStore Store) Executor(Recorder handler, IOptions<WebhookServiceConfig> config)
        {
            var factory = new DefaultHttpClientFactory(new DefaultHttpClient(new HttpClient(handler), config), new UnsecureHttpClient(new HttpClient(handler), config));
            var store = new NullWebhookRequestStore();
            return (new PollyWebhookRequestExecutor(config, factory, new JsonPayloadSerializer(), store, NullLogger<PollyWebhookRequestExecutor>.Instance), store);
        }

        private sealed class Server : IOrchestratorWebhookClientContract
        {
            public int Calls;
            public Func<IReadOnlyList<WebhookDto>> Answer;

            public Task<IReadOnlyList<WebhookDto>> GetSubscribersAsync(long TenantId, CancellationToken cancellationToken)
            {
                Calls++;
                return Task.FromResult(Answer());
            }
        }

        [Fact]
        public async Task Subscribers_are_the_enabled_webhooks_of_the_event_type_and_are_cached_per_tenant_and_type()
        {
            var server = new Server
            {
                Answer = () => new List<WebhookDto>
                {
                    new WebhookDto { Id = 1, Url = "http://127.0.0.1/all", Enabled = true, SubscribeToAllEvents = true, Secret = "s" },
                    new WebhookDto { Id = 2, Url = "http://127.0.0.1/jobs", Enabled = true, Events = new List<WebhookEventDto> { new WebhookEventDto { EventType = "job.created" } } },
                    new WebhookDto { Id = 3, Url = "http://127.0.0.1/queues", Enabled = true, Events = new List<WebhookEventDto> { new WebhookEventDto { EventType = "queue.created" } } },
                    new WebhookDto { Id = 4, Url = "http://127.0.0.1/off", Enabled = false, SubscribeToAllEvents = true },
                }
            };
            var cache = new EventSubscribersCache(new MemoryCache(new MemoryCacheOptions()));
            var store = new DefaultEventSubscribersStore(server, cache, NullLogger<DefaultEventSubscribersStore>.Instance);

            var subscribers = (await store.GetSubscribersAsync(3, "job.created", null, default)).ToList();
            await store.GetSubscribersAsync(3, "job.created", null, default);

            Assert.Equal(new[] { "1", "2" }, subscribers.Select(s => s.Id));
            Assert.Equal(1, server.Calls);
            Assert.IsType<RequestSignatureAuthenticationHandler>(subscribers[0].Authentication);
            Assert.IsNotType<RequestSignatureAuthenticationHandler>(subscribers[1].Authentication);

            cache.Remove(3, new[] { "job.created" });
            await store.GetSubscribersAsync(3, "job.created", null, default);
            Assert.Equal(2, server.Calls);
        }

        [Fact]
        public async Task A_server_error_fails_the_lookup_and_is_not_kept_as_no_subscribers()
        {
            var server = new Server { Answer = () => throw new OrchestratorClientException("down", null) };
            var store = new DefaultEventSubscribersStore(server, new EventSubscribersCache(new MemoryCache(new MemoryCacheOptions())), NullLogger<DefaultEventSubscribersStore>.Instance);

            await Assert.ThrowsAsync<OrchestratorClientException>(() => store.GetSubscribersAsync(3, "job.created", null, default));

            server.Answer = () => new List<WebhookDto> { new WebhookDto { Id = 1, Url = "http://127.0.0.1/all", Enabled = true, SubscribeToAllEvents = true } };
            Assert.Single(await store.GetSubscribersAsync(3, "job.created", null, default));
        }

        [Fact]
        public void The_buffer_drops_events_past_its_capacity_and_keeps_its_count_once_disposed()
        {
            var buffer = new InMemoryWebhookEventBuffer(Config(c => c.MaxQueueCapacity = 1));
            var first = Event();

            Assert.True(buffer.Append(first));
            Assert.False(buffer.Append(Event()));
            Assert.Equal(1, buffer.DroppedEventsCount);
            Assert.Same(first, buffer.Take());

            buffer.Append(Event());
            buffer.Dispose();
            Assert.Equal((1, 0, 1L), (buffer.Count, buffer.MaxBufferSize, buffer.DroppedEventsCount));
        }

        [Fact]
        public async Task A_delivery_is_signed_retried_on_transient_errors_and_counted()
        {
            var handler = new Recorder { Status = n => n < 3 ? HttpStatusCode.ServiceUnavailable : HttpStatusCode.OK };
            var (executor, store) = Executor(handler, Config());
            var webhookEvent = Event();
            var subscriber = new EventSubscriber("1", "http://127.0.0.1/hook", false, "secret");

            var requests = await executor.SendRequestsAsync(new[] { subscriber }, webhookEvent);

            Assert.True(await webhookEvent.Completion);
            Assert.Equal(WebhookRequestOutcome.Successful, requests.Single().Outcome);
            Assert.Equal(1, store.SuccessfulRequests);
            Assert.Equal(3, handler.Requests.Count);
            Assert.False(handler.Requests[0].Request.Headers.Contains(CustomHttpHeaders.RetryCount));
            Assert.Equal("2", handler.Requests[2].Request.Headers.GetValues(CustomHttpHeaders.RetryCount).Single());
            var (request, body) = handler.Requests[2];
            Assert.Equal(HttpMethod.Post, request.Method);
            Assert.Equal("application/json", request.Content.Headers.ContentType.MediaType);
            Assert.Contains("\"EventId\":\"e1\"", body);
            var signature = Convert.ToBase64String(new HMACSHA256(Encoding.UTF8.GetBytes("secret")).ComputeHash(Encoding.UTF8.GetBytes(body)));
            Assert.Equal(signature, request.Headers.GetValues(CustomHttpHeaders.RequestSignature).Single());
        }

        [Fact]
        public async Task A_subscriber_that_keeps_failing_is_counted_as_failed_and_an_oversized_payload_is_skipped()
        {
            var handler = new Recorder { Status = _ => HttpStatusCode.InternalServerError };
            // More retries than delays: the last delay serves the retries past the list.
            var (executor, store) = Executor(handler, Config(c => c.MaxRetryRequests = 5));

            var requests = await executor.SendRequestsAsync(new[] { new EventSubscriber("1", "http://127.0.0.1/hook", false, null) }, Event());
            Assert.Equal(WebhookRequestOutcome.Failed, requests.Single().Outcome);
            Assert.Equal((6, 1L), (handler.Requests.Count, store.FailedRequests));
            Assert.False(handler.Requests[0].Request.Headers.Contains(CustomHttpHeaders.RequestSignature));

            var (small, _) = Executor(handler, Config(c => c.MaxPayloadSize = 10));
            var skipped = Event();
            Assert.Empty(await small.SendRequestsAsync(new[] { new EventSubscriber("1", "http://127.0.0.1/hook", false, null) }, skipped));
            Assert.True(await skipped.Completion);
            Assert.Equal(6, handler.Requests.Count);
        }

        [Fact]
        public void The_client_is_chosen_by_the_subscribers_ssl_setting()
        {
            using var host = Program.CreateHostBuilder(new[] { ProgramFolder.ContentRootArgument("286_UiPathWebhookServiceExecutionPip") }).Build();
            var factory = host.Services.GetRequiredService<IWebhookHttpClientFactory>();

            var secure = factory.GetHttpClient(new EventSubscriber("1", "https://127.0.0.1/", false, null));
            var insecure = factory.GetHttpClient(new EventSubscriber("2", "https://127.0.0.1/", true, null));

            Assert.NotSame(secure, insecure);
            Assert.Equal(TimeSpan.FromSeconds(15), secure.Timeout);
            Assert.Contains("Webhooks", secure.DefaultRequestHeaders.UserAgent.ToString());
        }

        [Fact]
        public async Task Ledger_events_reach_their_tenants_webhooks_through_the_service()
        {
            var tenant = Random.Shared.Next(1000, int.MaxValue);
            using var receiver = new FakeServer().On("POST", "hook", _ => (200, "{}"));
            using var connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            using (var context = new SqliteWebhooksContext(connection))
            {
                context.Database.EnsureCreated();
                context.Webhooks.Add(new Webhooks { TenantId = tenant, Url = receiver.Url + "hook", Enabled = true, SubscribeToAllEvents = true, CreationTime = DateTime.UtcNow });
                context.SaveChanges();
            }

            const string ledger = "LedgerConfiguration:";
            var builder = Program.CreateHostBuilder(new[]
            {
                ProgramFolder.ContentRootArgument("286_UiPathWebhookServiceExecutionPip"),
                $"--{ledger}Enabled=true",
                $"--{ledger}Subscribers:0:ComponentId={LedgerEventListener.SubscriberId}", $"--{ledger}Subscribers:0:Enabled=true",
                $"--{ledger}Subscribers:0:ConnectionString={LedgerHost.Redis}", $"--{ledger}Subscribers:0:LedgerComponentClassType=LedgerSubscriberRedis",
                $"--{ledger}Publishers:0:ComponentId=pub", $"--{ledger}Publishers:0:Enabled=true", $"--{ledger}Publishers:0:LedgerPublisherReliability=Wait",
                $"--{ledger}Publishers:0:ConnectionString={LedgerHost.Redis}", $"--{ledger}Publishers:0:LedgerComponentClassType=LedgerRedisPublisher",
            });
            builder.Services.AddSingleton<UiPathContext>(new SqliteWebhooksContext(connection));
            using var host = builder.Build();
            await host.StartAsync();
            var publisher = host.Services.GetRequiredService<LedgerFactory>().GetNewLedgerPublisher("pub");
            await publisher.StartAsync(CancellationToken.None);
            var first = Random.Shared.NextInt64(1, long.MaxValue - 3);

            // The tenant's event, one of a tenant without webhooks, and one with no tenant (its lookup fails).
            foreach (var (id, tenantId) in new[] { (first, (int?)tenant), (first + 1, tenant + 1), (first + 2, null) })
            {
                var payload = JsonConvert.SerializeObject(new EventDto { Type = "job.created", TenantId = tenantId });
                await publisher.PublishAsync(new LedgerMessage { Entity = new UiLedger { LedgerId = id, EntityName = "job.created", CustomData = payload, CreationTime = DateTime.UtcNow } });
            }

            var health = (ServiceHealthDto)host.Services.GetRequiredService<IServiceHealth>();
            for (var deadline = DateTime.UtcNow.AddSeconds(20); DateTime.UtcNow < deadline && (health.TotalProcessedEvents < 2 || health.TotalFailedEvents < 1);)
                await Task.Delay(50);
            Assert.Equal(first.ToString(), JObject.Parse(receiver.Bodies("POST", "hook").Single())["EventId"]!.ToString());
            Assert.Equal(2, health.TotalProcessedEvents);
            Assert.True(health.TotalFailedEvents >= 1);

            await publisher.StopAsync(CancellationToken.None);
            await host.StopAsync();
        }

        /// <summary>The program's context over a shared in-memory database whose queries answer late, as a server's do.</summary>
        private sealed class LateWebhooksContext : SqliteWebhooksContext
        {
            public LateWebhooksContext(string database) : base(new SqliteConnection(database)) { }

            protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) => base.OnConfiguring(optionsBuilder.AddInterceptors(new LateAnswers()));

            private sealed class LateAnswers : DbCommandInterceptor
            {
                public override async ValueTask<InterceptionResult<DbDataReader>> ReaderExecutingAsync(DbCommand command, CommandEventData eventData, InterceptionResult<DbDataReader> result, CancellationToken ct = default)
                {
                    await Task.Delay(200, ct);
                    return result;
                }
            }
        }

        [Fact]
        public async Task Several_workers_look_up_their_events_subscribers_at_once_each_in_its_own_context()
        {
            using var receiver = new FakeServer().On("POST", "hook", _ => (200, "{}"));
            var database = $"Data Source=p286-{Guid.NewGuid():N};Mode=Memory;Cache=Shared";
            using var keep = new SqliteConnection(database);
            keep.Open();
            using (var context = new SqliteWebhooksContext(keep))
            {
                context.Database.EnsureCreated();
                context.Webhooks.AddRange(Enumerable.Range(1, 4).Select(tenant => new Webhooks { TenantId = tenant, Url = receiver.Url + "hook", Enabled = true, SubscribeToAllEvents = true, CreationTime = DateTime.UtcNow }));
                context.SaveChanges();
            }

            var builder = Program.CreateHostBuilder(new[] { ProgramFolder.ContentRootArgument("286_UiPathWebhookServiceExecutionPip"), "--WebhookServiceConfig:MaxWorkerCount=4" });
            builder.Services.AddScoped<UiPathContext>(_ => new LateWebhooksContext(database));
            using var host = builder.Build();
            await host.StartAsync();
            var events = Enumerable.Range(1, 4).Select(tenant => Event(tenant)).ToList();
            events.ForEach(e => host.Services.GetRequiredService<IWebhookEventBuffer>().Append(e));

            await Task.WhenAll(events.Select(e => e.Completion)).WaitAsync(TimeSpan.FromSeconds(20));
            Assert.Equal(4, receiver.Bodies("POST", "hook").Count());
            await host.StopAsync();
        }

        [Theory]
        [InlineData(60, true)]
        [InlineData(0, false)]
        [InlineData(3601, false)]
        public void An_opened_circuit_skips_its_subscriber_while_the_window_is_valid(int seconds, bool opens)
        {
            var breaker = new SubscriberCircuitBreaker(new MemoryCache(new MemoryCacheOptions()),
                Config(c => c.SubscriberCircuitBreakerExpirationSeconds = seconds), NullLogger<SubscriberCircuitBreaker>.Instance);
            var subscriber = new EventSubscriber("1", "http://127.0.0.1/hook", false, null);

            Assert.False(breaker.IsOpen(subscriber));
            breaker.Open(subscriber);

            Assert.Equal(opens, breaker.IsOpen(subscriber));
            Assert.False(breaker.IsOpen(new EventSubscriber("2", "http://127.0.0.1/other", false, null)));
        }
    }
}
