using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Monitoring.DataAccess.Query;
using Xunit;

namespace Enterprise.Tests.P427
{
    public class MonitoringPaginationTests
    {
        private static ISettingsProvider Settings(string limitsEnabled) =>
            new ConfigurationSettingsProvider(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["appSettings:Pagination.Limits.Enabled"] = limitsEnabled,
                ["appSettings:Pagination.MaxTop"] = "250",
            }).Build());

        [Fact]
        public void Monitoring_pages_take_the_configured_maximum_only_when_limits_are_on_else_1000()
        {
            Assert.Equal(250, Settings("true").MonitoringPaginationMaxTop());
            Assert.Equal(1000, Settings("false").MonitoringPaginationMaxTop());
        }
    }
}
