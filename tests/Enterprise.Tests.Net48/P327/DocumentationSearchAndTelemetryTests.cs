using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using Newtonsoft.Json.Linq;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Governance;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.DocumentationSearch.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.DocumentationSearch.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch;
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Services;
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.ViewModels;
using UiPath.Studio.Plugin.Workflow.Autopilot.Everywhere.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.Analytics.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Governance;
using UiPath.Studio.Workflow.Shared.Utilities;
using Xunit;

namespace Enterprise.Tests.P327
{
    public class DocumentationSearchAndTelemetryTests
    {
        private static OnlineServicesConnectionSettings CloudSettings() => new OnlineServicesConnectionSettings
        {
            ServerUrl = "https://cloud.example.test/acme/DefaultTenant",
            TenantId = "tenant-1",
            IsCloud = true,
            Status = ConnectionStatus.Connected,
            OnlineServicesUrls = new OnlineServicesUrls { DocumentationSearchUrl = "/docsgpt_/api/v1/answer" }
        };

        private sealed class SearchFixture
        {
            public readonly Mock<IProfile> Profile = new Mock<IProfile>();
            public readonly Mock<ICloudApiClient> Api = new Mock<ICloudApiClient>();
            public readonly Mock<IConnectionSettingsService> Connection = new Mock<IConnectionSettingsService>();
            public readonly Mock<IWorkflowGovernanceService> Governance = new Mock<IWorkflowGovernanceService>();
            public readonly OnlineServicesConnectionSettings Settings = CloudSettings();
            public readonly DocumentationSearchService Service;
            public Uri SentUri;
            public IDictionary<string, string> SentHeaders;
            public string SentBody;

            public SearchFixture(string answer)
            {
                Profile.Setup(p => p.GetFlag("EnableDocumentationSearch")).Returns(true);
                Connection.Setup(c => c.GetCurrentSettings(It.IsAny<CancellationToken>())).ReturnsAsync(Settings);
                Connection.SetupGet(c => c.Status).Returns(ConnectionStatus.Connected);
                var enabled = new Mock<IGovernedValue<bool>>();
                enabled.SetupGet(v => v.Value).Returns(true);
                Governance.SetupGet(g => g.EnableGenerativeAi).Returns(enabled.Object);
                Api.Setup(a => a.RequestAsync<JToken>(It.IsAny<Uri>(), HttpMethod.Post, It.IsAny<HttpContent>(), It.IsAny<TimeSpan>(), It.IsAny<IDictionary<string, string>>(), It.IsAny<CancellationToken>()))
                    .Callback<Uri, HttpMethod, HttpContent, TimeSpan, IDictionary<string, string>, CancellationToken>((u, m, c, t, h, ct) =>
                    {
                        SentUri = u;
                        SentHeaders = h;
                        SentBody = c.ReadAsStringAsync().Result;
                    })
                    .ReturnsAsync(answer == null ? null : JToken.Parse(answer));
                Service = new DocumentationSearchService(Profile.Object, Api.Object, Connection.Object, Governance.Object);
            }
        }

        [Fact]
        public async Task SearchAsksTheTenantsDocumentationServiceAndTagsTheAnswerWithTheRequestId()
        {
            var f = new SearchFixture("{\"text\":\"Use the Assign activity.\"}");

            var answer = await f.Service.DocumentationSearchWithAutopilot("How do I set a variable?");

            Assert.Equal("Use the Assign activity.", answer.Text);
            Assert.False(string.IsNullOrEmpty(answer.Id));
            Assert.Equal("https://cloud.example.test/acme/docsgpt_/api/v1/answer", f.SentUri.AbsoluteUri);
            Assert.Equal("tenant-1", f.SentHeaders["X-UiPath-DocsGPT-TenantId"]);
            var body = JObject.Parse(f.SentBody);
            Assert.Equal("How do I set a variable?", (string)body["question"]);
            Assert.Equal(50, (int)body["min_ntokens"]);
            Assert.True((bool)body["source_with_title"]);
            Assert.Null(body["correlationId"]);
            Assert.True(f.Service.IsAvailable);
        }

        [Fact]
        public async Task SearchGivesNothingWithoutAQuestionAndTheErrorTextWhenTheRequestFails()
        {
            var f = new SearchFixture(null);
            Assert.Null(await f.Service.DocumentationSearchWithAutopilot(null));

            f.Api.Setup(a => a.RequestAsync<JToken>(It.IsAny<Uri>(), It.IsAny<HttpMethod>(), It.IsAny<HttpContent>(), It.IsAny<TimeSpan>(), It.IsAny<IDictionary<string, string>>(), It.IsAny<CancellationToken>()))
                .ThrowsAsync(new CloudHttpException(System.Net.HttpStatusCode.ServiceUnavailable, "service down"));
            Assert.Equal("service down", (await f.Service.DocumentationSearchWithAutopilot("question")).Text);
        }

        [Fact]
        public async Task SearchIsAvailableOnlyWithTheFlagGenerativeAiAndAConnectedCloudServer()
        {
            var f = new SearchFixture(null);
            Assert.False(f.Service.IsAvailable); // the settings are not read yet

            await f.Service.RefreshConnectionStatus();
            Assert.True(f.Service.IsAvailable);

            f.Settings.IsCloud = false;
            await f.Service.RefreshConnectionStatus();
            Assert.False(f.Service.IsAvailable);

            f.Settings.IsCloud = true;
            await f.Service.RefreshConnectionStatus();
            f.Profile.Setup(p => p.GetFlag("EnableDocumentationSearch")).Returns(false);
            Assert.False(f.Service.IsAvailable);
        }

        [Fact]
        public async Task PanelSearchShowsTheAnswerAndSendsFeedbackOnce()
        {
            var service = new Mock<IDocumentationSearchService>();
            service.Setup(s => s.DocumentationSearchWithAutopilot("What is a sequence?", It.IsAny<CancellationToken>()))
                .ReturnsAsync(new DocumentationSearchResponseModel { Id = "id-1", Text = "A list of activities." });
            var analytics = new Mock<IAutopilotAnalyticsService>();
            var panel = new DocumentationSearchPanelViewModel(new CommandFactory(null), service.Object, Mock.Of<IConnectionSettingsService>(), analytics.Object);

            Assert.False(panel.SearchCommand.CanExecute(null));
            panel.PromptViewModel.Question = "What is a sequence?";
            await ((TaskCommand)panel.SearchCommand).ExecuteAsync();

            Assert.Equal(SearchState.Loaded, panel.SearchState);
            Assert.Equal("A list of activities.", panel.SearchResult);
            Assert.Equal("id-1", panel.SearchResultId);

            panel.SendFeedbackCommand.Execute(true);
            panel.SendFeedbackCommand.Execute(false);
            Assert.False(panel.CanSendFeedback);
            analytics.Verify(a => a.TrackAiEvent(It.Is<AiRequestData>(d => d.Step == "displayed" && d.CorrelationId == "id-1"), It.IsAny<List<(string, object)>>()), Times.Once);

            service.Setup(s => s.DocumentationSearchWithAutopilot(It.IsAny<string>(), It.IsAny<CancellationToken>())).ReturnsAsync((DocumentationSearchResponseModel)null);
            await ((TaskCommand)panel.SearchCommand).ExecuteAsync();
            Assert.Equal(SearchState.NotAnswered, panel.SearchState);
            Assert.True(panel.CanSendFeedback);
        }

        [Fact]
        public void RegistryRegistersTheSearchOnlyUnderItsFlag()
        {
            var locator = new Mock<IServiceLocator>();
            var profile = new Mock<IProfile>();
            ServiceRegistry.RegisterInShellProcess(locator.Object, profile.Object);
            Assert.Empty(locator.Invocations);

            profile.Setup(p => p.GetFlag("EnableDocumentationSearch")).Returns(true);
            ServiceRegistry.RegisterInShellProcess(locator.Object, profile.Object);
            locator.Verify(l => l.RegisterType<IDocumentationSearchService, DocumentationSearchService>(It.IsAny<RegistrationType>()));
            Assert.Equal(3, locator.Invocations.Count);
        }

        [Fact]
        public void EachPanelGetsANewViewModelAfterTheClosedProjectsOneWasDisposed()
        {
            var profile = new Mock<IProfile>();
            profile.Setup(p => p.GetFlag("EnableDocumentationSearch")).Returns(true);
            using var locator = new ServiceLocatorAutofac();
            ServiceRegistry.RegisterInShellProcess(locator, profile.Object);
            locator.RegisterInstance<ICommandFactory>(new CommandFactory(null));
            locator.RegisterInstance(Mock.Of<IDocumentationSearchService>());
            locator.RegisterInstance(Mock.Of<IConnectionSettingsService>());
            locator.RegisterInstance(Mock.Of<IAutopilotAnalyticsService>());

            var factory = locator.ResolveType<Func<UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Interfaces.IDocumentationSearchPanelViewModel>>();
            var closedProjectsViewModel = factory();
            closedProjectsViewModel.Dispose();

            Assert.NotSame(closedProjectsViewModel, factory());
        }

        [Fact]
        public void OutlineKeepsTheActivitiesWithAnIdUpToTheDepth()
        {
            var file = Path.Combine(Path.GetTempPath(), "p327-" + Guid.NewGuid().ToString("N") + ".xaml");
            File.WriteAllText(file, @"<Activity xmlns=""http://schemas.microsoft.com/netfx/2009/xaml/activities"" xmlns:sap2010=""http://schemas.microsoft.com/netfx/2010/xaml/activities/presentation"">
  <Sequence DisplayName=""Main Sequence"" sap2010:WorkflowViewState.IdRef=""Sequence_1"">
    <Sequence.Variables><Variable Name=""x"" /></Sequence.Variables>
    <Assign DisplayName=""Set x"" sap2010:Annotation.AnnotationText=""sets x"" sap2010:WorkflowViewState.IdRef=""Assign_1"" />
    <If DisplayName=""Check"" sap2010:WorkflowViewState.IdRef=""If_1"">
      <If.Then><WriteLine DisplayName=""Deep"" sap2010:WorkflowViewState.IdRef=""WriteLine_1"" /></If.Then>
    </If>
  </Sequence>
</Activity>");
            try
            {
                var outline = WorkflowReaderExtensions.ExtractWorkflowOutline(file);
                Assert.Equal(("Sequence", "Main Sequence"), (outline.NodeName, outline.DisplayName));
                Assert.Equal(new[] { "Assign", "If" }, outline.Items.Select(i => i.NodeName));
                Assert.Equal("sets x", outline.Items[0].Annotation);
                Assert.Null(outline.Items[0].Items);
                Assert.Equal("WriteLine", outline.Items[1].Items.Single().NodeName);

                var shallow = WorkflowReaderExtensions.ExtractWorkflowOutline(file, maxDepth: 2);
                Assert.Null(shallow.Items[1].Items);
            }
            finally
            {
                File.Delete(file);
            }
        }

        private sealed class ManualTime : TimeProvider
        {
            public long Ticks;
            public TimerCallback Callback;
            public object State;

            public override long GetTimestamp() => Ticks;

            public override long TimestampFrequency => TimeSpan.TicksPerSecond;

            public override ITimer CreateTimer(TimerCallback callback, object state, TimeSpan dueTime, TimeSpan period)
            {
                Callback = callback;
                State = state;
                return Mock.Of<ITimer>();
            }
        }

        private sealed class Telemetry : ITelemetryProvider
        {
            public readonly List<(string Name, (string Name, object Value)[] Properties)> Events = new List<(string, (string, object)[])>();

            public void FireEvent(string eventName, params (string Name, object Value)[] properties) => Events.Add((eventName, properties));
        }

        [Fact]
        public void PanelLoadIsReportedOnceReadyWithItsEndpointKindHostAndDuration()
        {
            var time = new ManualTime();
            var telemetry = new Telemetry();
            var load = new AutopilotPanelLoadTelemetry(telemetry, time);

            load.OnNavigationRequested(new Uri("https://cloud.vendor.example/acme/agent/dynamic/panel"));
            load.OnNavigationStarting(7);
            load.OnNavigationCompleted(8, true, null); // another navigation: ignored
            Assert.Null(time.Callback);
            load.OnNavigationCompleted(7, true, null);
            time.Ticks = 3 * TimeSpan.TicksPerSecond;
            load.OnReady();

            var (name, properties) = Assert.Single(telemetry.Events);
            Assert.Equal(AutopilotPanelLoadTelemetry.EventName, name);
            var values = properties.ToDictionary(p => p.Name, p => p.Value);
            Assert.Equal("Success", values["Result"]);
            Assert.Equal("Dynamic", values["Endpoint"]);
            Assert.Equal("cloud.vendor.example", values["PageHost"]);
            Assert.Equal(3000L, values["DurationMs"]);

            load.OnReady(); // nothing pending any more
            Assert.Single(telemetry.Events);
        }

        [Fact]
        public void PanelLoadFailuresAreReportedWithTheirReason()
        {
            var time = new ManualTime();
            var telemetry = new Telemetry();
            var load = new AutopilotPanelLoadTelemetry(telemetry, time);

            load.OnNavigationRequested(new Uri("https://intranet.example/agent/static/panel"));
            load.OnNavigationStarting(1);
            load.OnNavigationCompleted(1, false, "ConnectionAborted");

            load.OnNavigationRequested(new Uri("https://intranet.example/custom"));
            load.OnNavigationStarting(2);
            load.OnNavigationCompleted(2, true, null);
            time.Callback(time.State); // the page never said it was ready

            load.OnEndpointUnavailable();

            var reports = telemetry.Events.Select(e => e.Properties.ToDictionary(p => p.Name, p => p.Value)).ToList();
            Assert.Equal(new[] { "NavigationFailed", "ReadyTimeout", "EndpointUnavailable" }, reports.Select(r => (string)r["FailureReason"]));
            Assert.Equal(("Static", "Other", "ConnectionAborted"), ((string)reports[0]["Endpoint"], (string)reports[0]["PageHost"], (string)reports[0]["WebErrorStatus"]));
            Assert.Equal("Custom", reports[1]["Endpoint"]);
            Assert.Equal("None", reports[2]["Endpoint"]);
            Assert.All(reports, r => Assert.Equal("Failed", r["Result"]));
        }
    }
}
