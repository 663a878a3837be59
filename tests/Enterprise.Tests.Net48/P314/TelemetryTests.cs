using System.Collections.Generic;
using TelemetryClient.Contracts.Model;
using TelemetryClientBuilder = TelemetryClient.Implementations.Configuration.TelemetryClientBuilder;
using TelemetryClient.Implementations.Configuration.Model;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.Telemetry;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.Telemetry.Events;
using Xunit;

namespace Enterprise.Tests.P314
{
    public class TelemetryTests
    {
        public sealed class Runtime : IWorkflowRuntime, ITelemetryProxy
        {
            public List<string> Sent { get; } = new List<string>();
            public ITelemetryProxy TelemetryProxy => this;
            public IRobotSettings RobotSettings => null;
            public void Log(LogMessage message, System.Guid workflowInstanceId) { }
            public bool HasFeature(string feature) => false;
            public void AddExecutorCompletedCallback(System.Func<ExecutorCompletedCallbackParameters, System.Threading.Tasks.Task> callback) { }
            public void Send(string serializedTelemetry) => Sent.Add(serializedTelemetry);
        }

        [Fact]
        public void Events_of_the_default_container_reach_the_studio_proxy_serialized()
        {
            var runtime = new Runtime();
            StudioProxyOutlet.Initialize(runtime);
            var client = new TelemetryClientBuilder().WithConfig(new TelemetryConfiguration
            {
                IsEnabled = true,
                Outlets = new List<OutletConfiguration> { new StudioProxyOutletConfiguration { Name = "StudioProxyOutlet" } },
                Containers = new List<TelemetryConfigurationContainer>
                {
                    new TelemetryConfigurationContainer { Name = TelemetryConstants.DefaultContainer, DefaultEventOutlet = "StudioProxyOutlet", DefaultOperationOutlet = "StudioProxyOutlet" }
                }
            }).Build();

            client.TrackEvent(new RunDigitizationEvent("Engine", "application/pdf", 2, 3, 40));
            client.TrackEvent(new TelemetryEvent("Other", "another container"));

            var sent = Assert.Single(runtime.Sent);
            Assert.Contains("\"PageCount\":3", sent);
            Assert.Contains(TelemetryEvents.RunDigitization, sent);
        }

        [Fact]
        public void Addresses_off_the_makers_domain_are_reported_as_custom()
        {
            Assert.Equal("https://du.uipath.com/x", TelemetryService.CleanUrl("https://du.uipath.com/x"));
            Assert.Equal(TelemetryService.CustomUrlReplacement, TelemetryService.CleanUrl("https://ocr.example.org"));
            Assert.Equal(TelemetryService.CustomUrlReplacement, TelemetryService.CleanUrl("not a url"));
            Assert.Null(TelemetryService.CleanUrl(null));
        }
    }
}
