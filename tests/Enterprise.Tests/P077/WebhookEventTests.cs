using System;
using System.Collections.Concurrent;
using System.Linq;
using DataAccess.Ledger.Model;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.WebhookService.Domain;
using UiPath.WebhookService.Health;
using UiPath.WebhookService.Model;
using UiPath.WebhookService.Telemetry;
using WebhookService.Domain.Telemetry;
using Xunit;

namespace Enterprise.Tests.P077
{
    /// <summary>
    /// Part 077: webhook events built from ledger records, their delivery outcome, and the telemetry and
    /// health counters each step feeds.
    /// </summary>
    public class WebhookEventTests
    {
        private readonly ConcurrentQueue<ITelemetry> _sent = new ConcurrentQueue<ITelemetry>();
        private readonly ServiceHealthDto _health = new ServiceHealthDto();

        private TelemetryClient Client()
        {
            var configuration = new TelemetryConfiguration { TelemetryChannel = new Channel(_sent), ConnectionString = "InstrumentationKey=00000000-0000-0000-0000-000000000001" };
            configuration.TelemetryInitializers.Add(new WebhookServiceTelemetryInitializer(
                new ConfigurationBuilder().AddInMemoryCollection(new[] { new System.Collections.Generic.KeyValuePair<string, string>("InstallationId", "install-1") }).Build()));
            return new TelemetryClient(configuration);
        }

        private WebhookEventTelemetry Telemetry(ITelemetryRecorder recorder) =>
            new WebhookEventTelemetry("7", "sub", WebhookEvents.Ping, recorder, _health);

        [Fact]
        public void A_ledger_record_becomes_an_event_whose_delivery_is_counted_and_sent_with_its_outcome()
        {
            var client = Client();
            var telemetry = Telemetry(new TelemetryRecorder(client));
            var created = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            var ledger = new UiLedger { LedgerId = 42, EntityName = "Ping", CreationTime = created, CustomData = "{\"Type\":\"ping\",\"EventId\":\"x\"}" };

            telemetry.RecordMessageReceived();
            var webhookEvent = new EventDtoProducer(NullLogger<EventDtoProducer>.Instance).Create(ledger, telemetry);
            webhookEvent.Start();
            webhookEvent.Complete();
            client.Flush();

            Assert.IsType<PingEventDto>(webhookEvent.Payload);
            Assert.Equal("42", webhookEvent.Payload.EventId);
            Assert.Equal(created, webhookEvent.Payload.Timestamp);
            Assert.True(webhookEvent.Completion.Result);
            Assert.Equal((1, 1, 0), (_health.TotalReceivedEvents, _health.TotalProcessedEvents, _health.TotalFailedEvents));
            var sentEvent = _sent.OfType<EventTelemetry>().Single();
            Assert.Equal("ping", sentEvent.Name);
            Assert.Equal("False", sentEvent.Properties["Failed"]);
            Assert.Equal("install-1", sentEvent.Properties["InstallationId"]);
            Assert.NotNull(sentEvent.Properties["EndProcessing"]);
        }

        [Theory]
        [InlineData("{not json", "LedgerMessagePayloadUnknown")]
        [InlineData("null", "LedgerMessagePayloadEmpty")]
        public void A_record_that_is_no_event_is_refused_and_counted_as_failed(string customData, string reason)
        {
            var telemetry = Telemetry(new NullTelemetryRecorder());
            var ledger = new UiLedger { LedgerId = 5, EntityName = "Ping", CustomData = customData };

            var error = Assert.Throws<CouldNotCreateEventException>(() =>
                new EventDtoProducer(NullLogger<EventDtoProducer>.Instance).Create(ledger, telemetry));

            Assert.Equal(reason, error.Message);
            Assert.Equal(5L, error.Data["LedgerId"]);
            Assert.Equal(1, _health.TotalFailedEvents);
            Assert.Equal("True", telemetry.Telemetry["Failed"]);
            Assert.Equal(reason, telemetry.Telemetry["FailureContext"]);
        }

        [Fact]
        public void A_skipped_event_counts_as_failed_yet_completes_and_only_the_first_outcome_is_kept()
        {
            var skipped = new WebhookEvent(new PingEventDto(), Telemetry(new NullTelemetryRecorder()));
            skipped.Skipped("no subscriber");
            skipped.Fail("later");

            Assert.True(skipped.Completion.Result);
            Assert.Equal(2, _health.TotalFailedEvents);
            Assert.Throws<ArgumentException>(() => skipped.Fail(null));
        }

        [Fact]
        public void The_custom_recorder_sends_events_and_metrics_with_the_event_as_properties()
        {
            var client = Client();
            var telemetry = Telemetry(new CustomTelemetryRecorder(new TelemetryProvider(client)));

            telemetry.RecordEventStartProcessing();
            telemetry.RecordEventProcessed(false, "timeout");
            client.Flush();

            var metric = _sent.OfType<MetricTelemetry>().Single(m => m.Name == TelemetryMetrics.NumberOfEventsFailed);
            Assert.Equal(1, metric.Sum);
            Assert.Equal("timeout", metric.Properties["FailureContext"]);
            Assert.Equal("7", _sent.OfType<EventTelemetry>().Single(e => e.Name == "ping").Properties["EventId"]);
        }

        [Fact]
        public void The_processor_drops_requests_and_fast_successful_dependencies_only()
        {
            var passed = new ConcurrentQueue<ITelemetry>();
            var processor = new WebhookTelemetryProcessorFactory(null).Create(new Next(passed));
            var fast = new DependencyTelemetry { Success = true, Duration = TimeSpan.FromMilliseconds(5000) };
            var slow = new DependencyTelemetry { Success = true, Duration = TimeSpan.FromMilliseconds(5001) };
            var failed = new DependencyTelemetry { Success = false, Duration = TimeSpan.Zero };
            var trace = new TraceTelemetry("t");

            foreach (var item in new ITelemetry[] { new RequestTelemetry(), fast, slow, failed, trace })
                processor.Process(item);

            Assert.Equal(new ITelemetry[] { slow, failed, trace }, passed.ToArray());
        }

        private sealed class Next : ITelemetryProcessor
        {
            private readonly ConcurrentQueue<ITelemetry> _passed;
            public Next(ConcurrentQueue<ITelemetry> passed) => _passed = passed;
            public void Process(ITelemetry item) => _passed.Enqueue(item);
        }

        private sealed class Channel : ITelemetryChannel
        {
            private readonly ConcurrentQueue<ITelemetry> _sent;
            public Channel(ConcurrentQueue<ITelemetry> sent) => _sent = sent;
            public bool? DeveloperMode { get; set; }
            public string EndpointAddress { get; set; }
            public void Send(ITelemetry item) => _sent.Enqueue(item);
            public void Flush() { }
            public void Dispose() { }
        }
    }
}
