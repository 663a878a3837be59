using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using UiPath.Orchestrator.Webhooks;
using UiPath.Orchestrator.Webhooks.Configuration;
using UiPath.Orchestrator.Webhooks.Core;
using UiPath.Orchestrator.Webhooks.Dto;
using Xunit;

namespace Enterprise.Tests.P006
{
    public class DeliveryAndRegistryTests
    {
        private static WebhooksHost Host(Action<UiPathWebhooksConfig> configure) =>
            new WebhooksHost(new HostServices { RunBackgroundWorkers = false, Configure = configure });

        private static OrderCreatedEventDto Order(string number) =>
            new OrderCreatedEventDto { Type = "order.created", EventId = "e1", Timestamp = DateTime.UtcNow, Number = number };

        [Fact]
        public async Task Transient_failures_are_retried_with_the_attempt_number()
        {
            using var receiver = new WebhookReceiver(500, 503, 200);
            using var host = Host(c => c.RequestLimits.RetryAfter = new[] { TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero });
            var hook = new EventSubscriber("1", receiver.Url, false, null);

            var result = await host.Resolve<IWebhookRequestExecutor>().SendRequestsAsync(new[] { hook }, Order("A"));

            Assert.Equal(new string[] { null, "1", "2" }, Enumerable.Range(0, 3).Select(_ => receiver.Next().Headers[CustomHttpHeaders.RetryCount]));
            Assert.Equal((WebhookRequestOutcome.Successful, 200), (result.Single().Outcome, (int)result.Single().Response.StatusCode));
            Assert.Same(result.Single(), host.Services.Requests.Single());
        }

        [Fact]
        public async Task Request_still_failing_after_the_last_retry_is_recorded_as_failed()
        {
            using var receiver = new WebhookReceiver(500);
            using var host = Host(c => c.RequestLimits.RetryAfter = new[] { TimeSpan.Zero });

            var result = await host.Resolve<IWebhookRequestExecutor>().SendRequestsAsync(
                new[] { new EventSubscriber("1", receiver.Url, false, null) }, Order("A"));

            Assert.Equal(2, receiver.Count);
            Assert.Equal((WebhookRequestOutcome.Failed, 500), (result.Single().Outcome, (int)result.Single().Response.StatusCode));
        }

        [Fact]
        public async Task Payload_over_the_size_quota_is_not_sent()
        {
            using var receiver = new WebhookReceiver();
            using var host = Host(c => c.RequestLimits.MaxPayloadSize = 100);
            var executor = host.Resolve<IWebhookRequestExecutor>();
            var hooks = new[] { new EventSubscriber("1", receiver.Url, false, null) };

            Assert.Empty(await executor.SendRequestsAsync(hooks, Order(new string('x', 100))));
            Assert.Single(await executor.SendRequestsAsync(hooks, Order("small")));
            Assert.Equal(1, receiver.Count);
        }

        [Fact]
        public async Task Self_signed_endpoint_is_reached_only_by_a_webhook_allowing_insecure_ssl()
        {
            using var rsa = RSA.Create(2048);
            using var cert = X509CertificateLoader.LoadPkcs12(
                new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                    .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1)).Export(X509ContentType.Pfx), null);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = $"https://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/hook";
            var server = Task.Run(async () =>
            {
                for (int i = 0; i < 2; i++)
                {
                    using var client = await listener.AcceptTcpClientAsync();
                    using var ssl = new SslStream(client.GetStream());
                    // TLS 1.2: the client judges the certificate before the server's handshake ends.
                    try { await ssl.AuthenticateAsServerAsync(cert, false, SslProtocols.Tls12, false); }
                    catch (Exception) { continue; }
                    var reader = new StreamReader(ssl);
                    while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
                    await ssl.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                }
            });
            using var host = Host(c => c.RequestLimits.RetryAfter = null);
            var executor = host.Resolve<IWebhookRequestExecutor>();

            var strict = await executor.SendRequestsAsync(new[] { new EventSubscriber("1", url, false, null) }, Order("A"));
            var insecure = await executor.SendRequestsAsync(new[] { new EventSubscriber("2", url, true, null) }, Order("A"));
            await server;
            listener.Stop();

            Assert.Equal(WebhookRequestOutcome.Failed, strict.Single().Outcome);
            Assert.Equal((WebhookRequestOutcome.Successful, 200), (insecure.Single().Outcome, (int)insecure.Single().Response.StatusCode));
        }

        [Fact]
        public void Scanned_and_configured_events_make_up_the_registry()
        {
            using var host = Host(null);
            var registry = host.Resolve<IEventRegistry>();

            var created = registry.Types[typeof(OrderCreatedEventDto)];
            Assert.Equal(("order.created", "order", "Orders.Enabled"), (created.Name, created.Group, created.RequiredFeatureFlag));
            Assert.Equal(("order", "order"), (registry.Types[typeof(OrderShippedEventDto)].Name, registry.Types[typeof(OrderShippedEventDto)].Group));
            Assert.False(registry.Types.ContainsKey(typeof(RushOrderCreatedEventDto)));
            Assert.True(registry.IsValidEventName("ping"));
            Assert.False(registry.IsValidEventName("order.deleted"));
            Assert.Equal(new[] { "order", "order.created" }, registry.GetSubscribableEvents().Select(e => e.Name).OrderBy(n => n));
            Assert.Equal(".hidden", new WebhookEventAttribute(".hidden").Group);
        }
    }
}
