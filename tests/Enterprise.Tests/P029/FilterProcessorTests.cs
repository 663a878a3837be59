using System;
using System.Collections.Generic;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.Options;
using UiPath.Platform.Telemetry.AspNetCore.DynamicFilters.Options;
using UiPath.Platform.Telemetry.AspNetCore.DynamicFilters.Processors;
using UiPath.Platform.Telemetry.AspNetCore.Options;
using UiPath.Platform.Telemetry.AspNetCore.Processors;
using Xunit;

namespace Enterprise.Tests.P029
{
    /// <summary>
    /// The type, request and SQL filters chained as the hub's web program builds its processor chain:
    /// what each drops when its options are enabled, and that disabled options drop nothing.
    /// </summary>
    public class FilterProcessorTests
    {
        private sealed class Sink : ITelemetryProcessor
        {
            public List<ITelemetry> Items { get; } = new();

            public void Process(ITelemetry item) => Items.Add(item);
        }

        private static (ITelemetryProcessor Chain, Sink Sink) Chain(bool enabled)
        {
            var sink = new Sink();
            ITelemetryProcessor sql = new SqlDependencyFilterProcessor(sink, Options.Create(new SqlDependencyFilterOptions { Enabled = enabled, DurationThresholdMSecs = TimeSpan.FromSeconds(1) }));
            ITelemetryProcessor request = new RequestFilterProcessor(sql, Options.Create(new RequestFilterOptions { Enabled = enabled, UrisToExclude = new() { "/health" } }));
            return (new TypeFilterProcessor(request, Options.Create(new TypeFilterOptions { Enabled = enabled, FilteredTypes = "Trace" })), sink);
        }

        private static ITelemetry[] Items() => new ITelemetry[]
        {
            new TraceTelemetry("dropped by type"),
            new RequestTelemetry { Url = new Uri("http://hub/health"), Success = true, Duration = TimeSpan.FromMilliseconds(5) },
            new RequestTelemetry { Url = new Uri("http://hub/health"), Success = false, Name = "failed health" },
            new RequestTelemetry { Url = new Uri("http://hub/api/tests"), Success = true, Name = "api" },
            new DependencyTelemetry { Type = "SQL", Success = true, Duration = TimeSpan.FromMilliseconds(20) },
            new DependencyTelemetry { Type = "SQL", Success = true, Duration = TimeSpan.FromSeconds(3), Name = "slow sql" },
        };

        [Fact]
        public void Enabled_filters_drop_listed_types_fast_successful_excluded_requests_and_fast_successful_sql()
        {
            var (chain, sink) = Chain(enabled: true);

            foreach (var item in Items())
                chain.Process(item);

            Assert.Equal(new[] { "failed health", "api", "slow sql" }, sink.Items.ConvertAll(i => i is RequestTelemetry r ? r.Name : ((DependencyTelemetry)i).Name));
        }

        [Fact]
        public void Disabled_filters_pass_everything_on()
        {
            var (chain, sink) = Chain(enabled: false);

            foreach (var item in Items())
                chain.Process(item);

            Assert.Equal(6, sink.Items.Count);
        }
    }
}
