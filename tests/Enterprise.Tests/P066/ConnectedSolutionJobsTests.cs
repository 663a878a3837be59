using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Handlers.Overwrites;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Models.Response;
using Xunit;

namespace Enterprise.Tests.P066;

/// <summary>
/// The solution jobs that reach the solutions service, the first-party services or the resource
/// catalog, answered by the host's routing table.
/// </summary>
public class ConnectedSolutionJobsTests
{
    private static readonly Guid FolderKey = Guid.NewGuid();

    private static object TenantAsset(Guid key, string name, string value) => new
    {
        apiVersion = "orchestrator/v1",
        kind = "asset",
        type = "text",
        key = key.ToString(),
        folderKeys = new[] { FolderKey },
        spec = new Dictionary<string, object> { ["name"] = name, ["value"] = value }
    };

    private static ResourceReferenceModel Reference(Guid key) => new()
    {
        Kind = "asset",
        Type = "text",
        Key = key.ToString(),
        Folder = new FolderInfo("Shared", FolderKey)
    };

    [Fact]
    public async Task AddOrUpdateFromTenant_AddsTheExportedResourceAndAnUpdateNeedsConfirmation()
    {
        using var host = new ResourceBuilderHost(connected: true);
        host.ServeNoDebugOverwrites();
        var tenantKey = Guid.NewGuid();
        host.ServeOrchestratorExport(TenantAsset(tenantKey, "Rate", "5"));
        var builder = await host.OpenAsync(Guid.NewGuid());

        var added = await builder.AddOrUpdateResourceToSolutionAsync(Reference(tenantKey), updateConfirmation: false);

        Assert.Equal(ResourceAdditionStatus.Added, added.Status);
        Assert.True(added.Saved);
        Assert.Equal("Rate", added.Resource.Name);
        var export = host.Requests.Single(r => r.Url.EndsWith("/api/solutions/export"));
        Assert.Contains(tenantKey.ToString(), export.Body);

        var configuration = await builder.GetConfigurationAsync(added.Resource.Key);
        Assert.Equal("5", configuration.Spec["value"]?.ToString());

        var retrieved = await builder.RetrieveConfigurationAsync(Reference(tenantKey));
        Assert.Equal("5", retrieved.Spec["value"]?.ToString());
    }

    [Fact]
    public async Task AddFromTenant_WithoutTheServiceConfiguration_IsRefused()
    {
        using var host = new ResourceBuilderHost(connected: true);
        host.ServeNoDebugOverwrites();
        var builder = await host.OpenAsync(Guid.NewGuid());

        await Assert.ThrowsAnyAsync<Exception>(() => builder.AddOrUpdateResourceToSolutionAsync(Reference(Guid.NewGuid()), false));
    }

    [Fact]
    public async Task Overwrites_AreStoredPerTenantListedAndValidatedAgainstTheCatalog()
    {
        using var host = new ResourceBuilderHost(connected: true);
        host.ServeNoDebugOverwrites();
        var builder = await host.OpenAsync(Guid.NewGuid());
        var queue = await builder.CreateVirtualResourceAsync(new VirtualResourceCreateModel { Kind = "queue" });
        var targetKey = Guid.NewGuid();
        host.Serve("GET", "catalog.test/Entities\\?", new { count = 0, value = Array.Empty<object>() });

        await builder.EditOverwritesAsync(new EditOverwritesModel
        {
            Resources =
            [
                new ResourceOverwriteModel
                {
                    SolutionResourceKey = queue.Key,
                    Overwrite = new Overwrite { ResourceKey = targetKey.ToString(), ResourceName = "Orders", Type = OverwriteType.Reference, FolderKey = FolderKey, FolderFullyQualifiedName = "Shared" }
                }
            ]
        });

        var overwrites = await builder.GetResourceOverwritesAsync();
        var listed = overwrites.Resources.Single(r => r.SolutionResourceKey == queue.Key);
        Assert.Equal("Orders", listed.Overwrite.ResourceName);
        Assert.Equal(ValidationSeverity.Critical, listed.ValidationError.Severity);
        Assert.Contains("Orders", listed.ValidationError.Message);

        var validated = (await builder.ValidateSolutionResourcesAsync()).Resources.Single();
        Assert.Equal(ErrorTypeOf(validated), UiPath.ResourceBuilder.Models.Enums.ErrorType.MissingResource);
    }

    [Fact]
    public async Task ValidateSolutionResources_ReportsAResourceThatCannotBeProvisionedAndHasNoOverwrite()
    {
        using var host = new ResourceBuilderHost(connected: true);
        host.ServeNoDebugOverwrites();
        var builder = await host.OpenAsync(Guid.NewGuid());
        var queue = await builder.CreateVirtualResourceAsync(new VirtualResourceCreateModel { Kind = "queue" });
        await builder.CreateVirtualResourceAsync(new VirtualResourceCreateModel { Kind = "asset", Type = "text" });

        var resources = (await builder.ValidateSolutionResourcesAsync()).Resources;

        var missing = resources.Single(r => r.ResourceKey == queue.Key);
        Assert.Equal(UiPath.ResourceBuilder.Models.Enums.ErrorType.MissingTestConfiguration, ErrorTypeOf(missing));
        Assert.Contains(queue.Name, missing.ValidationState!.ErrorMessage);
        Assert.Null(resources.Single(r => r.ResourceKind == "asset").ValidationState);
    }

    private static UiPath.ResourceBuilder.Models.Enums.ErrorType? ErrorTypeOf(ValidatedSolutionResource resource) => resource.ValidationState?.ErrorType;

    [Fact]
    public async Task SearchResources_PagesTheCatalogFolderEntities()
    {
        using var host = new ResourceBuilderHost(connected: true);
        var builder = await host.OpenAsync(Guid.NewGuid());
        var entityKey = Guid.NewGuid();
        host.Serve("GET", "catalog.test/Entities/SearchFolderEntities\\?", new
        {
            items = new[] { new { folderKey = FolderKey, fullyQualifiedName = "Shared", folderType = "Standard", entityKey, entityName = "Orders", entityType = "queue" } },
            totalCount = 1,
            nextPage = "cursor-2"
        });

        var result = await builder.SearchResourcesAsync("queue", searchTerm: "Ord");

        var request = host.Requests.First(r => r.Url.Contains("SearchFolderEntities"));
        Assert.Contains("name=Ord", request.Url);
        Assert.Contains(result.AvailableResources.SelectMany(f => f.Resources), r => r.Name == "Orders");

        await builder.SearchResourcesAsync("queue", searchTerm: "Ord", pageCursor: result.NextPage);
        Assert.Contains(host.Requests, r => r.Url.Contains("SearchFolderEntities") && r.Url.Contains("pageCursor=cursor-2"));
    }

    [Fact]
    public async Task DebugProject_SendsTheProjectResourcesAndTheUserOverwritesToTheSolutionsService()
    {
        using var host = new ResourceBuilderHost(connected: true);
        host.ServeNoDebugOverwrites();
        var solutionKey = Guid.NewGuid();
        var builder = await host.OpenAsync(solutionKey);
        await builder.CreateProjectAsync(new ProjectCreateModel { Name = "Invoices", Type = "process", ProjectKey = Guid.NewGuid(), SolutionName = "Finance" });
        var folderKey = Guid.NewGuid();
        host.Serve("POST", $"/api/v1/solutions/{solutionKey}/debug", new { complete = true, folderKey, folderFullyQualifiedName = "Debug/Finance" });

        var result = await builder.DebugProjectAsync(folderKey, "Finance", "session-1", null, false, default);

        Assert.True(result.Complete);
        Assert.Equal(folderKey, result.FolderKey);
        var request = host.Requests.Single(r => r.Url.Contains("/debug"));
        Assert.Contains("debugSessionId=session-1", request.Url);
        Assert.Contains(host.TenantKey.ToString(), request.Body);
        Assert.DoesNotContain("Invoices", request.Body);
    }

    [Fact]
    public async Task DeployAndDelete_GoToTheSolutionsService()
    {
        using var host = new ResourceBuilderHost(connected: true);
        host.ServeNoDebugOverwrites();
        var solutionKey = Guid.NewGuid();
        var builder = await host.OpenAsync(solutionKey);
        host.Serve("POST", "/api/deployments/deploy", new { deploymentName = "Finance 1.0", packageName = "Finance" });
        host.Serve("POST", $"/api/v1/solutions/{solutionKey}/uninstall", new { });

        var deployment = await builder.DeploymentDeployAsync(Guid.NewGuid(), null, "Shared", new AuthenticationInfo(host.AccountKey.ToString(), host.TenantKey.ToString(), "jwt", "user"), default);
        await builder.DeleteSolutionAsync();

        Assert.Equal("Finance 1.0", deployment.DeploymentName);
        Assert.Contains(host.Requests, r => r.Url.EndsWith($"/api/v1/solutions/{solutionKey}/uninstall"));
    }

    [Fact]
    public async Task DeleteSolution_WhenTheServiceFails_Throws()
    {
        using var host = new ResourceBuilderHost(connected: true);
        var builder = await host.OpenAsync(Guid.NewGuid());
        host.Serve("POST", "/uninstall", "no", HttpStatusCode.InternalServerError);

        await Assert.ThrowsAnyAsync<Exception>(() => builder.DeleteSolutionAsync());
    }
}
