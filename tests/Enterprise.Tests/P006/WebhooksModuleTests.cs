using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Webhooks;
using UiPath.Orchestrator.Webhooks.Configuration;
using UiPath.Orchestrator.Webhooks.Core;
using UiPath.Orchestrator.Webhooks.Dto;
using Xunit;

namespace Enterprise.Tests.P006
{
    public class WebhooksModuleTests
    {
        private static void WaitFor(Func<bool> condition)
        {
            var until = DateTime.UtcNow.AddSeconds(5);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < until, "timed out");
                Thread.Sleep(10);
            }
        }

        [Fact]
        public async Task Triggered_event_is_posted_signed_to_its_subscribers()
        {
            using var receiver = new WebhookReceiver();
            var services = new HostServices();
            services.Subscribers["order.created"] = new IWebhook[] { new EventSubscriber("1", receiver.Url, false, "s3cret") };
            using var host = new WebhooksHost(services);

            using (host.Resolve<IAbpSession>().Use(7, 3))
                await host.Resolve<IWebhookEventBus>().TriggerImmediateAsync(new OrderCreatedEventDto { Number = "A-1" });

            var (headers, body) = receiver.Next();
            var json = JObject.Parse(body);
            Assert.Equal(new[] { "Type", "EventId", "Timestamp", "Number", "TenantId", "UserId" }, json.Properties().Select(p => p.Name));
            Assert.Equal(("order.created", "A-1", 7, 3), ((string)json["Type"], (string)json["Number"], (int)json["TenantId"], (int)json["UserId"]));
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("s3cret"));
            Assert.Equal(Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(body))), headers[CustomHttpHeaders.RequestSignature]);
            Assert.Equal("UiPath-Orchestrator/Webhooks", headers["User-Agent"]);
            Assert.Null(headers[CustomHttpHeaders.RetryCount]);
            Assert.Equal((7, "order.created", (long?)42), services.Lookups.Single());
            WaitFor(() => services.Requests.Count == 1);
            Assert.Equal(WebhookRequestOutcome.Successful, services.Requests.Single().Outcome);
        }

        [Fact]
        public async Task Requests_signed_at_once_by_one_subscriber_each_carry_their_own_body_signature()
        {
            var handler = new RequestSignatureAuthenticationHandler("s3cret");
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("s3cret"));
            var bodies = Enumerable.Range(0, 10000).Select(i => $"{{\"Number\":\"A-{i}\"}}").ToArray();
            var requests = bodies.Select(b => new HttpRequestMessage(HttpMethod.Post, "http://localhost/") { Content = new StringContent(b) }).ToArray();

            await Task.WhenAll(requests.Select(r => Task.Run(() => handler.AuthenticateAsync(r))));

            for (var i = 0; i < bodies.Length; i++)
                Assert.Equal(Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(bodies[i]))), requests[i].Headers.GetValues(CustomHttpHeaders.RequestSignature).Single());
        }

        [Fact]
        public async Task Ping_goes_to_its_target_only_and_unregistered_events_are_ignored()
        {
            using var receiver = new WebhookReceiver();
            var services = new HostServices();
            using var host = new WebhooksHost(services);
            var bus = host.Resolve<IWebhookEventBus>();

            using (host.Resolve<IAbpSession>().Use(7, null))
            {
                await bus.TriggerImmediateAsync(new RushOrderCreatedEventDto { Number = "R-1" });
                await bus.TriggerImmediateAsync(new PingEventDto(receiver.Url));
            }

            var (headers, body) = receiver.Next();
            Assert.Equal("ping", (string)JObject.Parse(body)["Type"]);
            Assert.Null(headers[CustomHttpHeaders.RequestSignature]);
            Assert.Empty(services.Lookups);
        }

        [Fact]
        public async Task Interceptor_cancels_delivery_of_an_event()
        {
            using var receiver = new WebhookReceiver();
            var services = new HostServices();
            services.Subscribers["order.created"] = new IWebhook[] { new EventSubscriber("1", receiver.Url, false, null) };
            using var host = new WebhooksHost(services);
            var bus = host.Resolve<IWebhookEventBus>();

            using (host.Resolve<IAbpSession>().Use(7, null))
            {
                await bus.TriggerImmediateAsync(new OrderCreatedEventDto { Number = "draft-1" });
                await bus.TriggerImmediateAsync(new OrderCreatedEventDto { Number = "B-2" });
            }

            Assert.Equal("B-2", (string)JObject.Parse(receiver.Next().Body)["Number"]);
            WaitFor(() => services.Lookups.Count == 2);
            Thread.Sleep(100);
            Assert.Equal(0, receiver.Count);
        }

        [Fact]
        public async Task Event_triggered_in_a_unit_of_work_is_sent_only_once_it_completes()
        {
            var services = new HostServices { RunBackgroundWorkers = false };
            using var host = new WebhooksHost(services);
            var bus = host.Resolve<IWebhookEventBus>();
            var buffer = host.Resolve<IWebhookEventBuffer>();
            var uowManager = host.Resolve<IUnitOfWorkManager>();

            using (host.Resolve<IAbpSession>().Use(7, null))
            {
                using (uowManager.Begin())
                    await bus.TriggerAsync(new OrderCreatedEventDto { Number = "rolled-back" });
                using (var uow = uowManager.Begin())
                {
                    await bus.TriggerAsync(new OrderCreatedEventDto { Number = "C-3" });
                    Assert.Equal(0, buffer.Count);
                    await uow.CompleteAsync();
                }
            }

            Assert.Equal(1, buffer.Count);
            Assert.Equal("C-3", ((OrderCreatedEventDto)buffer.Take()).Number);
        }

        [Fact]
        public async Task Full_event_buffer_drops_new_events_and_zero_capacity_leaves_it_unbounded()
        {
            foreach (var (capacity, kept, dropped) in new[] { (2, 2, 1L), (0, 3, 0L) })
            {
                var services = new HostServices { RunBackgroundWorkers = false, Configure = c => c.MaxQueueCapacity = capacity };
                using var host = new WebhooksHost(services);
                var bus = host.Resolve<IWebhookEventBus>();
                using (host.Resolve<IAbpSession>().Use(7, null))
                    for (int i = 0; i < 3; i++)
                        await bus.TriggerImmediateAsync(new OrderShippedEventDto());

                var buffer = host.Resolve<IWebhookEventBuffer>();
                Assert.Equal((kept, dropped), (buffer.Count, buffer.DroppedEventsCount));
            }
        }

        [Fact]
        public async Task With_ledger_integration_events_go_to_the_ledger_stamped_with_the_session()
        {
            var services = new HostServices { RunBackgroundWorkers = false };
            services.Features.WebhookLedgerIntegrationEnabled = true;
            using var host = new WebhooksHost(services);
            var bus = host.Resolve<IWebhookEventBus>();

            using (host.Resolve<IAbpSession>().Use(7, 3))
            {
                await bus.TriggerAsync(new OrderCreatedEventDto { Number = "D-4", TenantId = 9 });
                await bus.TriggerAsync(new RushOrderCreatedEventDto());
            }

            var entry = (OrderCreatedEventDto)services.Ledger.Single();
            Assert.Equal(("order.created", 9, 3L, 32), (entry.Type, entry.TenantId, entry.UserId, entry.EventId.Length));
            Assert.Equal(0, host.Resolve<IWebhookEventBuffer>().Count);
        }
    }
}
