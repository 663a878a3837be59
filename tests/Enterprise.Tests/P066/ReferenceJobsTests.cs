using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.ResourceBuilder;
using UiPath.ResourceBuilder.Clients;
using UiPath.ResourceBuilder.Clients.ResourceCatalog;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Files;
using UiPath.ResourceBuilder.Handlers.Overwrites;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Handlers.Resources;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core;
using Xunit;

namespace Enterprise.Tests.P066;

/// <summary>
/// Jobs around tenant references: overwrites taken from the tenant, imports between solutions,
/// exportable items from bindings, and the clients and file service beneath them.
/// </summary>
public class ReferenceJobsTests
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

    private static async Task<(ResourceBuilderHost Host, ISolutionBuilder Builder, SolutionResource Asset)> WithAssetAsync()
    {
        var host = new ResourceBuilderHost(connected: true);
        host.ServeNoDebugOverwrites();
        var builder = await host.OpenAsync(Guid.NewGuid());
        var asset = await builder.CreateVirtualResourceAsync(new VirtualResourceCreateModel { Kind = "asset", Type = "text" });
        return (host, builder, asset);
    }

    private static ResourceOverwriteModel ReferenceTo(SolutionResource resource, Guid tenantKey) => new()
    {
        SolutionResourceKey = resource.Key,
        Overwrite = new Overwrite { ResourceKey = tenantKey.ToString(), ResourceName = "Rate", Type = OverwriteType.Reference, FolderKey = FolderKey, FolderFullyQualifiedName = "Shared" }
    };

    [Fact]
    public async Task EditOverwrite_ComparesTheSolutionResourceWithTheTenantResourceItPointsTo()
    {
        var (host, builder, asset) = await WithAssetAsync();
        using var _ = host;
        var tenantKey = Guid.NewGuid();
        host.ServeOrchestratorExport(TenantAsset(tenantKey, "Rate", "5"));
        host.Serve("GET", "catalog.test/Entities\\?", new { count = 1, value = new[] { new { entityKey = tenantKey } } });

        var data = await builder.EditOverwriteAsync(ReferenceTo(asset, tenantKey));

        Assert.Equal("Rate", data.ResourceOverwrite.Overwrite.ResourceName);
        Assert.Null(data.ResourceOverwrite.ValidationError);
        Assert.False(data.MatchingOverwriteConfiguration);
        Assert.Equal(tenantKey.ToString(), (await builder.GetResourceDebugReferenceAsync(asset.Key, default))!.ResourceKey);
    }

    [Fact]
    public async Task SyncConfigurationFromReference_TakesTheTenantResourceConfiguration()
    {
        var (host, builder, asset) = await WithAssetAsync();
        using var _ = host;
        var tenantKey = Guid.NewGuid();
        host.ServeOrchestratorExport(TenantAsset(tenantKey, "Rate", "7"));
        await builder.EditOverwritesAsync(new EditOverwritesModel { Resources = [ReferenceTo(asset, tenantKey)] });

        var configuration = await builder.SyncConfigurationFromReferenceAsync(asset.Key);

        Assert.Equal("7", configuration.Spec["value"]?.ToString());
    }

    [Fact]
    public async Task ImportResources_FromAnotherSolution_CopiesTheChosenResources()
    {
        var (host, source, asset) = await WithAssetAsync();
        using var _ = host;
        var sourceKey = Guid.Parse(host.Storages.Keys.Single());
        var target = await host.OpenAsync(Guid.NewGuid());
        var items = new ExportableSolutionItems { ExportableItems = [new ExportableSolutionResourceItem { Key = asset.Key, Name = asset.Name, Kind = "asset", Type = "text", ApiVersion = "orchestrator/v1" }] };

        Assert.True((await target.ValidateImportAsync(items)).IsValid);
        await target.ImportResourcesToSolutionAsync(items, sourceKey);

        Assert.Contains((await target.GetEntitiesAsync()).Resources, r => r.Kind == "asset" && r.Name == asset.Name);
    }

    [Fact]
    public async Task ImportResources_OneByOne_TakesANameWithRegexSignsAndReportsAFailedExport()
    {
        var (host, builder, _) = await WithAssetAsync();
        using var __ = host;
        var tenantKey = Guid.NewGuid();
        var items = new ExportableSolutionItems { ExportableItems = [new ExportableSolutionResourceItem { Key = tenantKey.ToString(), Name = "C++ Rates", Kind = "asset", Type = "text", ApiVersion = "orchestrator/v1", FullyQualifiedName = "Shared", FolderKey = FolderKey }] };

        await Assert.ThrowsAnyAsync<Exception>(() => builder.ImportResourcesToSolutionAsync(items, null));
        host.ServeOrchestratorExport(TenantAsset(tenantKey, "C++ Rates", "5"));
        await builder.ImportResourcesToSolutionAsync(items, null);

        Assert.Contains((await builder.GetEntitiesAsync()).Resources, r => r.Kind == "asset" && r.Name == "C++ Rates");
    }

    [Fact]
    public async Task ImportResources_FromAnotherSolution_NumbersATakenNameWithAnUnderscoreInFull()
    {
        var (host, source, asset) = await WithAssetAsync();
        using var _ = host;
        var sourceKey = Guid.Parse(host.Storages.Keys.Single());
        await source.UpdateConfigurationAsync(asset.Key, new Dictionary<string, object> { ["name"] = "Rate_EU", ["value"] = "2" });
        var target = await host.OpenAsync(Guid.NewGuid());
        var own = await target.CreateVirtualResourceAsync(new VirtualResourceCreateModel { Kind = "asset", Type = "text" });
        await target.UpdateConfigurationAsync(own.Key, new Dictionary<string, object> { ["name"] = "Rate_EU", ["value"] = "1" });
        var items = new ExportableSolutionItems { ExportableItems = [new ExportableSolutionResourceItem { Key = asset.Key, Name = "Rate_EU", Kind = "asset", Type = "text", ApiVersion = "orchestrator/v1" }] };

        await target.ImportResourcesToSolutionAsync(items, sourceKey);

        Assert.Equal(["Rate_EU", "Rate_EU_1"], (await target.GetEntitiesAsync()).Resources.Where(r => r.Kind == "asset").Select(r => r.Name).Order());
    }

    [Fact]
    public async Task SearchResources_PagingBackToTheFirstCatalogPage_GivesTheSolutionResourcesAgain()
    {
        var (host, builder, asset) = await WithAssetAsync();
        using var _ = host;
        object Entity(string name) => new { entityKey = Guid.NewGuid(), entityName = name, entityType = "asset", folderKey = FolderKey, fullyQualifiedName = "Shared" };
        host.Routes.Add(("GET", "catalog.test/Entities/SearchFolderEntities", request => new HttpResponseMessage(HttpStatusCode.OK)
        {
            Content = new StringContent(System.Text.Json.JsonSerializer.Serialize(request.RequestUri!.Query.Contains("pageCursor=c2")
                ? new { items = new[] { Entity("Y"), Entity("Z") }, totalCount = 3, nextPage = (string?)null, previousPage = (string?)"c1" }
                : new { items = new[] { Entity("X") }, totalCount = 3, nextPage = (string?)"c2", previousPage = (string?)null }), Encoding.UTF8, "application/json")
        }));

        var first = await builder.SearchResourcesAsync("asset", pageSize: 2, includeSolutionResources: true);
        var second = await builder.SearchResourcesAsync("asset", pageCursor: first.NextPage, pageSize: 2, includeSolutionResources: true);
        var back = await builder.SearchResourcesAsync("asset", pageCursor: second.PreviousPage, pageSize: 2, includeSolutionResources: true);

        Assert.Equal(asset.Key, Assert.Single(first.SolutionResources).Key);
        Assert.Empty(second.SolutionResources);
        Assert.Equal(asset.Key, Assert.Single(back.SolutionResources).Key);
    }

    [Fact]
    public async Task AddResourceToSolution_AddsAndSavesTheExportedResource()
    {
        var (host, builder, _) = await WithAssetAsync();
        using var __ = host;
        var tenantKey = Guid.NewGuid();
        host.ServeOrchestratorExport(TenantAsset(tenantKey, "Rate", "5"));
        var context = await host.Services.GetRequiredService<ISolutionContextFactory>().CreateAsync(host.Storages.Keys.Single());
        var reference = new ResourceReferenceModel { Kind = "asset", Type = "text", Key = tenantKey.ToString(), Folder = new FolderInfo("Shared", FolderKey) };

        var added = await host.Services.SendCommandAsync<AddResourceToSolutionCommand, SolutionResource>(new AddResourceToSolutionCommand(context, reference));

        Assert.Equal("Rate", added.Name);
        var reopened = await host.OpenAsync(Guid.Parse(host.Storages.Keys.Single(k => !k.StartsWith("profile"))));
        Assert.Contains((await reopened.GetEntitiesAsync()).Resources, r => r.Key == added.Key);
    }

    [Fact]
    public async Task ExportableItemsFromBindings_AreFoundInTheCatalogByName()
    {
        using var host = new ResourceBuilderHost(connected: true);
        var entityKey = Guid.NewGuid();
        host.Serve("GET", "catalog.test/Entities/Search\\?", new
        {
            count = 1,
            value = new[]
            {
                new { entityKey, name = "Orders", entityType = "queue", folders = new[] { new { key = FolderKey, displayName = "Jo's workspace", fullyQualifiedName = "Jo's workspace", type = "Personal" } } }
            }
        });
        const string bindings = """{"version":"2.2","resources":[{"resource":"queue","key":"Orders","value":{"name":{"defaultValue":"Orders","isExpression":false}},"metadata":{"bindingsVersion":"2.2"}}]}""";

        var items = await host.ResourceBuilder.GetExportableItemsAsync(bindings);

        var item = items.ExportableItems.Single();
        Assert.Equal((entityKey.ToString(), "Queue", FolderKey), (item.Key, item.Kind, item.FolderKey));
        Assert.Contains(host.Requests, r => r.Url.Contains("name=Orders"));
    }

    [Fact]
    public async Task GeneratedClient_SendsPathQueryAndHeadersAndFailsOnAnErrorStatus()
    {
        using var host = new ResourceBuilderHost(connected: true);
        var tagKey = Guid.NewGuid();
        host.Serve("GET", $"catalog.test/Tags/{tagKey}\\?api-version=2$", new { value = "x" });
        var client = new ResourceCatalogClient(new ClientConfig(), host.Services.GetRequiredService<IHttpClientFactory>().CreateClient("") is var http && (http.BaseAddress = new Uri("http://catalog.test/")) != null ? http : null, new OptionsBasedJsonSerializer(UiPath.Solutions.Core.Abstractions.AppJsonSerializerOptions.Default));

        var label = await client.Tags_GetByIdentifierAsync(tagKey, "account-1", api_version: "2");
        var sent = host.Requests.Single();

        Assert.Equal("x", label.AdditionalProperties["value"].ToString());
        Assert.Equal($"http://catalog.test/Tags/{tagKey}?api-version=2", sent.Url);
        var error = await Assert.ThrowsAsync<Exception>(() => client.Tags_GetListAsync("account-1", skip: 1, take: 2));
        Assert.Contains("'404'", error.Message);
        Assert.EndsWith("/Tags?skip=1&take=2", host.Requests.Last().Url);
    }

    [Fact]
    public async Task FileService_RetriesAFailedDownloadAndSendsTheToken()
    {
        using var host = new ResourceBuilderHost();
        var calls = 0;
        host.Routes.Add(("GET", "files.test/f1", request =>
        {
            Assert.Equal("Bearer abc", request.Headers.Authorization!.ToString());
            return ++calls < 2
                ? new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
                : new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("content") };
        }));
        var service = host.Services.GetRequiredService<IFileService>();

        using var stream = await service.GetFileAsync(new FileRequest { FileKey = "f1", ServiceName = "orchestrator", ExternalUrl = "http://files.test/f1", AccessToken = "abc", RetryDownloadInterval = TimeSpan.Zero });

        Assert.Equal("content", new System.IO.StreamReader(stream).ReadToEnd());
        Assert.Equal(2, calls);
        var unreadable = await service.UnreadableFilesAsync([new UiPath.ResourceBuilder.Models.FileDefinitions.FileDefinition { Key = "f2", Name = "f2", Kind = "x", Url = "http://files.test/missing" }]);
        Assert.Equal(["f2"], unreadable);
    }
}
