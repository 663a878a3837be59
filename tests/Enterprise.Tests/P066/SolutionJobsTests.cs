using System.Net.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UiPath.ResourceBuilder;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.Solutions.Core.Abstractions;
using Xunit;

namespace Enterprise.Tests.P066;

/// <summary>
/// The solution jobs that work on the stored solution alone (no service is reachable).
/// </summary>
public class SolutionJobsTests
{
    private static async Task<(ResourceBuilderHost Host, Guid SolutionKey, ISolutionBuilder Builder, Guid ProjectKey)> WithProjectAsync(bool multiFile = false, bool connected = false)
    {
        var host = new ResourceBuilderHost(connected, multiFile);
        host.ServeNoDebugOverwrites();
        var solutionKey = Guid.NewGuid();
        var builder = await host.OpenAsync(solutionKey);
        var projectKey = Guid.NewGuid();
        await builder.CreateProjectAsync(new ProjectCreateModel { Name = "Invoices", Type = "process", ProjectKey = projectKey, SolutionName = "Finance" });
        return (host, solutionKey, builder, projectKey);
    }

    [Fact]
    public async Task CreateProject_AddsTheProjectArtefactsWithThePackageBoundToTheProcess()
    {
        var (host, solutionKey, builder, projectKey) = await WithProjectAsync();
        using var _ = host;

        var artefacts = await builder.GetArtefactResourcesForProjectAsync(projectKey);
        var process = artefacts.Resources.Single(r => r.Kind == "process");
        Assert.Equal("Invoices", process.Name);
        Assert.True(host.Storage(solutionKey).Files.ContainsKey("solutionResourcesDefinition.json"));

        var saved = host.Storage(solutionKey).Read("solutionResourcesDefinition.json");
        Assert.Contains("Finance.process.Invoices", saved);
        Assert.Equal(process.Key, (await builder.GetResourceKeyForProjectAsync(projectKey)).ResourceKey);
    }

    [Fact]
    public async Task CreateProject_WithATakenName_IsRefused()
    {
        var (host, _, builder, _) = await WithProjectAsync();
        using var __ = host;

        var error = await Assert.ThrowsAsync<BadRequestException>(() =>
            builder.CreateProjectAsync(new ProjectCreateModel { Name = "Invoices", Type = "process", ProjectKey = Guid.NewGuid(), SolutionName = "Finance" }));
        Assert.Equal("2004", error.ErrorCode);
    }

    [Fact]
    public async Task EditAndDeleteProject_RenameThenRemoveItsArtefacts()
    {
        var (host, solutionKey, builder, projectKey) = await WithProjectAsync();
        using var _ = host;

        await builder.EditProjectAsync(projectKey, new ProjectDetailsModel { Name = "Payments", Description = "pays", SolutionName = "Finance" });
        var renamed = await builder.GetArtefactResourcesForProjectAsync(projectKey);
        Assert.All(renamed.Resources, r => Assert.Equal("Payments", r.Name));
        Assert.Contains("Finance.process.Payments", host.Storage(solutionKey).Read("solutionResourcesDefinition.json"));

        await builder.DeleteProjectAsync(projectKey);
        Assert.Empty((await builder.GetArtefactResourcesForProjectAsync(projectKey)).Resources);
    }

    [Fact]
    public async Task CreateProject_PutsTheFolderScopedProcessInAFolderAndTheTenantPackageInNone()
    {
        var (host, solutionKey, _, _) = await WithProjectAsync();
        using var _ = host;

        var resources = JsonNode.Parse(host.Storage(solutionKey).Read("solutionResourcesDefinition.json"))!["Resources"]!.AsArray();

        Assert.NotEmpty(resources.Single(r => (string?)r!["Kind"] == "process")!["Folders"]!.AsArray());
        Assert.Empty(resources.Single(r => (string?)r!["Kind"] == "package")!["Folders"]!.AsArray());
    }

    [Fact]
    public async Task StoredSolutionWithThreeCopiesOfAResource_OpensWithOneOfThem()
    {
        var (host, solutionKey, builder, _) = await WithProjectAsync(connected: true);
        using var _ = host;
        var asset = await builder.CreateVirtualResourceAsync(new VirtualResourceCreateModel { Kind = "asset", Type = "text" });
        var storage = host.Storage(solutionKey);
        var definition = JsonNode.Parse(storage.Read("solutionResourcesDefinition.json"))!;
        var resources = definition["Resources"]!.AsArray();
        var copy = resources.Single(r => (string?)r!["Key"] == asset.Key)!.ToJsonString();
        resources.Add(JsonNode.Parse(copy));
        resources.Add(JsonNode.Parse(copy));
        storage.Files["solutionResourcesDefinition.json"] = Encoding.UTF8.GetBytes(definition.ToJsonString());

        var reopened = await host.OpenAsync(solutionKey);

        Assert.Single((await reopened.GetEntitiesAsync()).Resources, r => r.Key == asset.Key);
    }

    [Fact]
    public async Task UpdateSolution_RenamesTheGeneratedPackageNames()
    {
        var (host, solutionKey, builder, _) = await WithProjectAsync();
        using var _ = host;

        await builder.UpdateSolutionAsync(new SolutionUpdateModel { SolutionName = "Treasury", OldSolutionName = "Finance" });

        Assert.Contains("Treasury.process.Invoices", host.Storage(solutionKey).Read("solutionResourcesDefinition.json"));
    }

    [Fact]
    public async Task VirtualResource_GetsAUniqueNameAndItsConfigurationCanBeReadAndChanged()
    {
        using var host = new ResourceBuilderHost(connected: true);
        host.ServeNoDebugOverwrites();
        var builder = await host.OpenAsync(Guid.NewGuid());

        var first = await builder.CreateVirtualResourceAsync(new VirtualResourceCreateModel { Kind = "asset", Type = "text" });
        var second = await builder.CreateVirtualResourceAsync(new VirtualResourceCreateModel { Kind = "asset", Type = "text" });
        Assert.NotEqual(first.Name, second.Name);
        Assert.Equal(first.Key, (await builder.GetResourceAsync(first.Key)).Key);

        var updated = await builder.UpdateConfigurationAsync(first.Key, new Dictionary<string, object> { ["value"] = "secret-free" });
        Assert.Equal("secret-free", updated.Spec["value"]?.ToString());
        Assert.Equal("secret-free", (await builder.GetConfigurationAsync(first.Key)).Spec["value"]?.ToString());

        await builder.DeleteSolutionResourceAsync(second.Key);
        Assert.DoesNotContain((await builder.GetEntitiesAsync()).Resources, r => r.Key == second.Key);
    }

    [Fact]
    public async Task UpdateConfiguration_RejectsAValueOutsideTheMetadataRange()
    {
        using var host = new ResourceBuilderHost(connected: true);
        host.ServeNoDebugOverwrites();
        var builder = await host.OpenAsync(Guid.NewGuid());
        var queue = await builder.CreateVirtualResourceAsync(new VirtualResourceCreateModel { Kind = "queue" });

        var error = await Assert.ThrowsAnyAsync<Exception>(() =>
            builder.UpdateConfigurationAsync(queue.Key, new Dictionary<string, object> { ["maxNumberOfRetries"] = 99 }));
        Assert.Contains("between 0 and 50", error.Message + string.Join(" ", (error as ValidationException)?.Errors.SelectMany(e => e.Value).Select(e => e.Message) ?? []));
    }

    [Fact]
    public async Task EntitiesStatsAndExportableItems_ListTheVisibleResources()
    {
        var (host, _, builder, _) = await WithProjectAsync(connected: true);
        using var _ = host;
        await builder.CreateVirtualResourceAsync(new VirtualResourceCreateModel { Kind = "asset", Type = "text" });

        var entities = await builder.GetEntitiesAsync();
        Assert.Contains(entities.Resources, r => r.Kind == "asset" && r.ResourceKindDisplayName == "Asset");
        Assert.DoesNotContain(entities.Resources, r => r.Kind == "package");

        var stats = await builder.GetResourceStatsAsync();
        Assert.Contains(stats, s => s.Kind == "asset" && s.Count == 1 && s.ServiceName == "orchestrator");

        var exportable = await builder.GetExportableItemsAsync();
        Assert.Contains(exportable.ExportableItems, i => i.Kind == "asset");
    }

    [Fact]
    public async Task ReconcileProjects_CreatesTheArtefactsOfProjectsThatHaveNone()
    {
        using var host = new ResourceBuilderHost();
        var builder = await host.OpenAsync(Guid.NewGuid());
        var projectKey = Guid.NewGuid();

        await builder.ReconcileProjectsAsync(new SolutionProjectsModel
        {
            SolutionName = "Finance",
            Projects = [new ProjectDetails { Name = "Ledger", Type = "process", ProjectKey = projectKey }]
        }, default);

        Assert.Contains((await builder.GetArtefactResourcesForProjectAsync(projectKey)).Resources, r => r.Kind == "process" && r.Name == "Ledger");
    }

    [Fact]
    public async Task MultiFileSolution_KeepsEachResourceInItsOwnFileAndReadsThemBack()
    {
        var (host, solutionKey, builder, projectKey) = await WithProjectAsync(multiFile: true);
        using var _ = host;

        var storage = host.Storage(solutionKey);
        Assert.True(storage.Files.ContainsKey("solution.json"));
        Assert.Equal(2, storage.Files.Keys.Count(k => k.StartsWith("resources/")));

        var reopened = await host.OpenAsync(solutionKey);
        Assert.Contains((await reopened.GetArtefactResourcesForProjectAsync(projectKey)).Resources, r => r.Kind == "process" && r.Name == "Invoices");
        await reopened.DeleteProjectAsync(projectKey);
        Assert.DoesNotContain(storage.Files.Keys, k => k.StartsWith("resources/"));
    }
}
