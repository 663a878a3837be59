using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Analytics.Core.BackgroundJobs;
using UiPath.Orchestrator.Analytics.Core.Interfaces;
using UiPath.Orchestrator.Analytics.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Analytics.Core.Model;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses;
using UiPath.Orchestrator.Analytics.Core.Services;
using UiPath.Orchestrator.Core.Services.Features;
using Xunit;

namespace Enterprise.Tests.P007;

public class AnalyticsJobsTests
{
    private static AnalyticsTestHost HostWithProcessTables() => new AnalyticsTestHost(host =>
    {
        host.Settings["Insights.PerProcessTables"] = "true";
        host.PerProcessTables.Add(new UiPerProcessTablesView { ProcessName = "Invoice", OrganizationUnitId = 3 });
        host.PerProcessTables.Add(new UiPerProcessTablesView { ProcessName = "Payroll", OrganizationUnitId = 0 });
        host.Server.AddCube("c1", "Acme-Cube", "S1", "Process-Payroll-0");
        host.Server.AddCube("c2", "Other-Cube", "S1");
        host.Server.DataSources["S1"] = new[] { new GetDataSourceResponse { Title = "Acme-Cube", Status = 2 } };
    });

    [Fact]
    public async Task TableCreationJob_AddsMissingProcessTablesAndBuildsTheirCube()
    {
        using var host = HostWithProcessTables();

        await host.Resolve<AnalyticsTableCreationJob>().Execute(null);

        var dataset = Assert.Single(host.Rows<UiAnalyticsDataset>());
        Assert.Equal(("Process-Invoice-3", "Invoice", 3L, 1, "c1"), (dataset.TableName, dataset.ProcessName, dataset.OrganizationUnitId, dataset.TenantId, dataset.CubeId));

        var added = Assert.Single(host.Server.AddedDatasets);
        var table = Assert.Single(added.Tables);
        Assert.Equal(("c1", "Process-Invoice-3", "sync"), (added.ElasticubeOid, table.Name, table.BuildBehavior.Type));
        Assert.Equal(new[] { "Id", "Message" }, table.Columns.Select(c => c.Name));
        Assert.Equal($"|Uuid={dataset.Uuid}", added.Connection.Parameters["Server"].ToString());
        var importQuery = Assert.Single(host.Server.SchemaRequests).ImportQuery;
        Assert.Contains($"WHERE Uuid='{dataset.Uuid.ToString().ToUpperInvariant()}'", importQuery);
        Assert.Contains("RobotLogs.TenantId=1", importQuery);
        Assert.Contains($"WHEN RobotLogs.[LevelOrdinal] = 0 THEN N'{UiPath.Orchestrator.Resources.Server.Resource.AnalyticsQueryRobotLogLevelTrace}'", importQuery);

        var (cube, tableOid, behavior) = Assert.Single(host.Server.BuildBehaviors);
        Assert.Equal(("c1", table.Oid, "accumulativeSync", table.Columns[0].Oid), (cube, tableOid, behavior.Type, behavior.AccumulativeConfig.Column));
        Assert.Equal(new[] { "c1" }, host.Server.Builds);
        Assert.Equal("Payroll", Assert.Single(await host.Resolve<IAnalyticsProcessNameRepository>().GetProcessesRequiringTablesAsync(1)).ProcessName);

        var telemetry = Assert.Single(host.Events);
        Assert.Equal("Insights.TableProvision", telemetry.Name);
        Assert.Equal(("2", "1", "1"), (telemetry.Properties["Process.Table.Count"], telemetry.Properties["Process.TableAddedToSisense.Count"], telemetry.Properties["Process.TableExistedInSisense.Count"]));
    }

    [Fact]
    public async Task TableCreationJob_DoesNothingWhenDisabledUnlicensedOrWhileTheCubeBuilds()
    {
        using (var disabled = HostWithProcessTables())
        {
            disabled.AppSettings.Remove("Insights.ModuleEnabled");
            var job = disabled.Resolve<AnalyticsTableCreationJob>();
            await job.Execute(null);
            Assert.Empty(disabled.Rows<UiAnalyticsDataset>());
        }

        using (var unlicensed = HostWithProcessTables())
        {
            unlicensed.License.HostLicensedFeatures.Clear();
            await unlicensed.Resolve<AnalyticsTableCreationJob>().Execute(null);
            Assert.Empty(unlicensed.Rows<UiAnalyticsDataset>());
        }

        using var building = HostWithProcessTables();
        building.Server.DataSources["S1"] = new[] { new GetDataSourceResponse { Title = "Acme-Cube", Status = 514 } };
        await building.Resolve<AnalyticsTableCreationJob>().Execute(null);
        Assert.Single(building.Server.AddedDatasets);
        Assert.Empty(building.Server.Builds);
    }

    [Fact]
    public async Task TableService_RefusesAnUnknownSourceTypeAndAMissingTenant()
    {
        using var host = HostWithProcessTables();
        var service = host.Resolve<IAnalyticsTableService>();

        var unknown = new FixedSource("Robots", new CubeToTableMappingEntry("Invoice", 3));
        await Assert.ThrowsAsync<AnalyticsTableServiceException>(() => service.MonitorTableSourceAndCreateMissingTablesAsync(new List<IAnalyticsTableSource> { unknown }));
        Assert.Empty(host.Server.AddedDatasets);

        await host.Resolve<IUiFeatureValueStore>().SetTenantFeatureValueAsync(7, "Insights.Enabled", bool.TrueString);
        var exception = await Assert.ThrowsAsync<AnalyticsTableServiceException>(() => service.MonitorTableSourceAndCreateMissingTablesAsync(
            new List<IAnalyticsTableSource> { new FixedSource("Process", new CubeToTableMappingEntry("Payroll")) }));
        Assert.Equal("No tenant for Id 7.", exception.Message);
    }

    [Fact]
    public async Task GroupWatchers_MapEachCubeToItsDistinctGroups()
    {
        using var host = new AnalyticsTestHost(h =>
        {
            h.ProcessGroups.Add(new UiProcessGroupView { Cube = "{TENANT}-Finance", GroupName = "Billing" });
            h.ProcessGroups.Add(new UiProcessGroupView { Cube = "{TENANT}-Finance", GroupName = "Billing" });
            h.ProcessGroups.Add(new UiProcessGroupView { Cube = "{TENANT}-Finance", GroupName = "billing" });
            h.ProcessGroups.Add(new UiProcessGroupView { Cube = "{TENANT}-Ops", GroupName = "Billing" });
            h.QueueGroups.Add(new UiQueueGroupView { Cube = "{TENANT}-Ops", GroupName = "Orders" });
        });

        var processMapping = await host.Resolve<AnalyticsProcessGroupWatcher>().GetCubeToTableMappingAsync(1);
        Assert.Equal(new[] { "Billing", "billing" }, processMapping["{TENANT}-Finance"].Select(e => e.Name));
        Assert.Equal(new[] { "Billing" }, processMapping["{TENANT}-Ops"].Select(e => e.Name));

        var queueWatcher = host.Resolve<AnalyticsQueueGroupWatcher>();
        Assert.Equal("Orders", Assert.Single((await queueWatcher.GetCubeToTableMappingAsync(1))["{TENANT}-Ops"]).Name);
        var dataset = queueWatcher.GetDatasetEntryDto(1, "Orders", "c9", 0);
        Assert.Contains("AND QueueName IN (SELECT QueueName FROM @T)", queueWatcher.GetDatasetTableConfigOptions(dataset).ImportQuery);
    }

    [Fact]
    public async Task TelemetryJob_EmitsEachCubesBuildFigures()
    {
        using var host = new AnalyticsTestHost(h =>
        {
            h.Server.AddCube("c1", "Acme-Cube", "S1");
            h.Server.AddCube("c2", "Beta-Cube", "S2");
            h.Server.BuildLogs["c1"] = new[]
            {
                new GetBuildLogResponse { Type = "start", TypeValue = new BuildLogTypeValue { PhysicalSize = 10 } },
                new GetBuildLogResponse { Type = "end", TypeValue = new BuildLogTypeValue { PhysicalSize = 42 } },
                new GetBuildLogResponse { Type = "info" },
            };
        });

        await host.Resolve<AnalyticsTelemetryJob>().Execute(null);

        Assert.Equal(2, host.Events.Count);
        var (_, properties, metrics) = host.Events[0];
        Assert.Equal(new[] { "c1", "S1" }, properties.Values.Intersect(new[] { "c1", "S1" }));
        Assert.Equal(new[] { 3d, 42d }, metrics.Values.Order());
        Assert.Equal(new[] { 0d }, host.Events[1].Metrics.Values);
    }

    private sealed class FixedSource : IAnalyticsTableSource
    {
        private readonly string _type;
        private readonly CubeToTableMappingEntry[] _entries;

        public FixedSource(string type, params CubeToTableMappingEntry[] entries)
        {
            _type = type;
            _entries = entries;
        }

        public Task<Dictionary<string, List<CubeToTableMappingEntry>>> GetCubeToTableMappingAsync(int tenantId) =>
            Task.FromResult(new Dictionary<string, List<CubeToTableMappingEntry>> { ["{TENANT}-Cube"] = _entries.ToList() });

        public Task<bool> GetTableSourceEnabledAsync(int? tenantId) => Task.FromResult(true);

        public string GetTableSourceType() => _type;

        public string GetIncrementalColumnName() => null;

        public string GetQualifiedTableName(string baseName, long organizationUnitId) => $"{_type}-{baseName}-{organizationUnitId}";

        public DatasetTableConfigOptions GetDatasetTableConfigOptions(DatasetEntryDto dataset) => new DatasetTableConfigOptions();

        public DatasetEntryDto GetDatasetEntryDto(int tenantId, string baseName, string cubeId, long organizationUnitId) =>
            new DatasetEntryDto { TableName = GetQualifiedTableName(baseName, organizationUnitId), TenantId = tenantId, CubeId = cubeId };
    }
}
