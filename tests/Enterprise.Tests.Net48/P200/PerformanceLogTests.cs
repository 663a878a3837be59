using System.Collections.Generic;
using System.IO.Abstractions.TestingHelpers;
using TelemetryClient.Contracts.Model;
using UiPath.Studio;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.Analytics;
using Xunit;

namespace Enterprise.Tests.P200
{
    public class PerformanceLogTests
    {
        private sealed class Provider : ITelemetryProvider
        {
            public List<(string Name, (string Name, object Value)[] Properties)> Fired { get; } = new List<(string, (string, object)[])>();

            public void FireEvent(string eventName, params (string Name, object Value)[] properties) => Fired.Add((eventName, properties));
        }

        private sealed class ExtendedProvider : ITelemetryProviderExtended
        {
            public List<TelemetryEvent> Tracked { get; } = new List<TelemetryEvent>();

            public void FireEvent(string eventName, params (string Name, object Value)[] properties)
            {
            }

            public void TrackEvent(TelemetryEvent telemetryEvent) => Tracked.Add(telemetryEvent);
        }

        [Fact]
        public void One_session_per_log_name_reports_its_duration_and_events_then_starts_again()
        {
            var log = new PerformanceLog();
            var session = log.GetLog(KnownPerformanceLogs.Format("Build"));
            Assert.Same(session, log.GetLog("Build.PerformanceLog"));
            Assert.Same(log.ProjectOpen, log.GetLog("OpenProject.PerformanceLog"));

            using (session.TrackInterval("details", "Compile"))
            {
            }
            var provider = new Provider();
            session.Finish(provider, "Closing");

            var fired = Assert.Single(provider.Fired);
            Assert.Equal("Build.PerformanceLog", fired.Name);
            Assert.Equal("Duration", fired.Properties[0].Name);
            Assert.NotNull(fired.Properties[0].Value);
            var events = (string)fired.Properties[1].Value;
            Assert.StartsWith(PerformanceLogSession.FormatHeader(), events);
            Assert.Contains("Begin Compile\tdetails", events);
            Assert.Contains("End Compile", events);
            Assert.Contains("Closing", events);
            Assert.Null(session.Duration);
            Assert.DoesNotContain("Compile", session.Events);
        }

        [Fact]
        public void An_event_that_sets_the_duration_wins_and_an_extended_provider_gets_the_session_itself()
        {
            var session = new PerformanceLogSession("Startup.PerformanceLog");
            var entry = session.AddEvent("loaded", setDuration: true, name: "Load");
            entry.Timestamp = 1500;
            session.UpdateDuration(entry);
            Assert.Equal(1.5, session.Duration);

            var provider = new ExtendedProvider();
            session.Finish(provider);

            Assert.Same(session, Assert.Single(provider.Tracked));
            Assert.Equal("Studio", session.Container);
        }

        [Fact]
        public void File_ids_hash_the_path_relative_to_the_project_and_details_add_whole_kilobytes()
        {
            var inOneCheckout = PerformanceLogHelpers.GetFileId("/a/project/Main.xaml", "id", "/a/project", "xaml");
            var inAnother = PerformanceLogHelpers.GetFileId("/b/other/Main.xaml", "id", "/b/other", "xaml");
            Assert.Equal(inOneCheckout, inAnother);
            Assert.StartsWith("ID: ", inOneCheckout);
            Assert.DoesNotContain("Main", inOneCheckout);
            Assert.NotEqual(inOneCheckout, PerformanceLogHelpers.GetFileId("/a/project/Main.xaml", "other", "/a/project", "xaml"));

            var fileSystem = new MockFileSystem(new Dictionary<string, MockFileData> { ["/a/project/Main.xaml"] = new MockFileData(new byte[3000]) });
            Assert.Equal(inOneCheckout + "; KB: 2", PerformanceLogHelpers.GetFileDetails("/a/project/Main.xaml", "id", "/a/project", "xaml", fileSystem));
            Assert.Equal(string.Empty, PerformanceLogHelpers.GetFileDetails("/a/project/Missing.xaml", "id", "/a/project", "xaml", fileSystem));
        }

        [Fact]
        public void Type_names_outside_the_product_and_the_framework_are_hashed_without_their_generic_arity()
        {
            Assert.Equal("System.Collections.Generic.List", AnalyticsHelpers.GetPrivacyAwareTypeName(typeof(List<int>)));
            Assert.Equal("UiPath.Studio.PerformanceLog", AnalyticsHelpers.GetPrivacyAwareValue(typeof(PerformanceLog)));
            var hashed = AnalyticsHelpers.GetPrivacyAwareTypeName("Customer.Secret`2");
            Assert.Equal(AnalyticsHelpers.AnonymizeString("Customer.Secret"), hashed);
            Assert.Matches("^[0-9A-F]{40}$", hashed);
            Assert.Equal(string.Empty, AnalyticsHelpers.GetPrivacyAwareTypeName((string)null));
            Assert.Equal("3", AnalyticsHelpers.GetPrivacyAwareValue(3));
        }
    }
}
