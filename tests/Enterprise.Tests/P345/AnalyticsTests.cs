using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Analytics;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.Analytics.Operations;
using UiPath.Studio.Contracts.Packaging;
using Xunit;

namespace Enterprise.Tests.P345
{
    public class AnalyticsTests
    {
        private sealed class Provider : IAnalyticsProvider
        {
            public List<(AnalyticsEvents Event, AnalyticsPropertiesDictionary Properties)> Tracked { get; } = new();

            public bool IsEnabled { get; set; }

            public Task<bool> TrackEvent(AnalyticsEvents evt, AnalyticsPropertiesDictionary extraProperties)
            {
                Tracked.Add((evt, extraProperties));
                return Task.FromResult(true);
            }
        }

        [Fact]
        public void An_action_is_tracked_under_its_name_only_while_analytics_is_on()
        {
            var provider = new Provider();
            provider.TrackAction("Publish");
            Assert.Empty(provider.Tracked);

            provider.IsEnabled = true;
            provider.TrackAction("Publish");

            var (evt, properties) = Assert.Single(provider.Tracked);
            Assert.Equal("S.Action.Executed", evt.ToAnalyticsName());
            Assert.Equal("Publish", properties[AnalyticsEventsProperties.ActionName]);
            Assert.False(new DummyAnalyticsProvider().IsEnabled);
        }

        [Fact]
        public void A_migration_keeps_its_packages_errors_and_the_first_problem_as_status()
        {
            var operation = new MigrateProjectOperation();
            Assert.Equal("Project.MigrateOperation", operation.Name);
            Assert.Equal("Success", operation.StatusStr);

            operation.SetProjectPackages(new[] { new ProjectPackage("A", "1.0"), new ProjectPackage("B", "2.0") });
            operation.AddMissingPackage("C");
            operation.AddError(new ProjectPackage("A", "1.0"), new InvalidOperationException("boom"));
            operation.AddError("Missing activity X");

            Assert.Equal("MissingPackages", operation.StatusStr);
            Assert.Equal("2.0", operation.ProjectPackages["B"]);
            Assert.Equal(new[] { "C" }, operation.MissingPackages);
            Assert.Equal(new[] { "package A, exception boom", "Missing activity X" }, operation.Errors);
            Assert.Throws<ArgumentException>(() => operation.SetProjectPackages(new[] { new ProjectPackage("A", "1.0") }));
        }

        [Fact]
        public void A_validation_message_first_sets_the_missing_activity_status()
        {
            var operation = new MigrateProjectOperation();
            operation.AddError("Missing activity X");
            operation.AddMissingPackage("C");
            Assert.Equal("MissingActivity", operation.StatusStr);
        }
    }
}
