using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.Solutions.Core.Abstractions;
using Xunit;

namespace Enterprise.Tests.P066;

/// <summary>
/// Deployment views, resource type changes, file downloads, bindings, test configuration and
/// project import.
/// </summary>
public class MoreSolutionJobsTests
{
    private const string Bindings = """
        {
          "version": "2.2",
          "resources": [
            {
              "resource": "asset",
              "key": "Rate",
              "value": { "name": { "defaultValue": "Rate", "isExpression": false } },
              "metadata": { "bindingsVersion": "2.2" }
            }
          ]
        }
        """;

    [Fact]
    public async Task DeploymentViews_ListTheVisibleResourcesUnderTheRootFolder()
    {
        using var host = new ResourceBuilderHost(connected: true);
        host.ServeNoDebugOverwrites();
        var builder = await host.OpenAsync(Guid.NewGuid());
        var asset = await builder.CreateVirtualResourceAsync(new VirtualResourceCreateModel { Kind = "asset", Type = "text" });
        var root = asset.Folders.Single();

        var top = await builder.GetDeploymentEntitiesAsync();
        Assert.Equal(root.FullyQualifiedName, top.FolderInfo.Children.Single().FullyQualifiedName);

        var inRoot = await builder.GetDeploymentEntitiesAsync(top.FolderInfo.Children.Single().Key);
        Assert.Equal(asset.Key, inRoot.Resources.Single().Key);

        var found = await builder.GetDeploymentResourceAsync("asset", "text", asset.Name[..3], default);
        Assert.Equal(asset.Key, found.Resources.Single().Key);
        Assert.Empty((await builder.GetDeploymentResourceAsync("queue", null, null, default)).Resources);
    }

    [Fact]
    public async Task UpdateResource_ChangesTheTypeOfTheProjectResourceOfAKind()
    {
        using var host = new ResourceBuilderHost();
        var builder = await host.OpenAsync(Guid.NewGuid());
        var projectKey = Guid.NewGuid();
        await builder.CreateProjectAsync(new ProjectCreateModel { Name = "Invoices", Type = "process", ProjectKey = projectKey, SolutionName = "Finance" });

        await builder.UpdateResourceAsync(projectKey, "process", new ResourceUpdateModel { Type = "Webapp" });

        Assert.Contains("\"Type\":\"webapp\"", host.Storages.Values.Single(s => s.Files.ContainsKey("solutionResourcesDefinition.json")).Read("solutionResourcesDefinition.json"));
        await Assert.ThrowsAsync<ValidationException>(() => builder.UpdateResourceAsync(projectKey, "nothing", new ResourceUpdateModel { Type = "x" }));
    }

    [Fact]
    public async Task DownloadResourceFile_IsRefusedForAResourceWithoutAFile()
    {
        using var host = new ResourceBuilderHost();
        var builder = await host.OpenAsync(Guid.NewGuid());
        var asset = await builder.CreateVirtualResourceAsync(new VirtualResourceCreateModel { Kind = "asset", Type = "text" });

        var error = await Assert.ThrowsAnyAsync<Exception>(() => builder.DownloadResourceFileAsync(asset.Key, default));
        Assert.Equal("2017", Assert.IsType<BadRequestException>(error).ErrorCode);
    }

    [Fact]
    public async Task Bindings_MapToTheSolutionResourceAndUnknownBindingsAreRefused()
    {
        using var host = new ResourceBuilderHost(connected: true);
        host.ServeNoDebugOverwrites();
        var builder = await host.OpenAsync(Guid.NewGuid());
        var asset = await builder.CreateVirtualResourceAsync(new VirtualResourceCreateModel { Kind = "asset", Type = "text" });
        await builder.UpdateConfigurationAsync(asset.Key, new Dictionary<string, object> { ["name"] = "Rate" });

        await builder.EditOverwritesAsync(new EditOverwritesModel
        {
            Resources =
            [
                new UiPath.ResourceBuilder.Handlers.Overwrites.ResourceOverwriteModel
                {
                    SolutionResourceKey = asset.Key,
                    Overwrite = new UiPath.ResourceBuilder.Handlers.Overwrites.Models.Overwrite
                    {
                        ResourceKey = Guid.NewGuid().ToString(), ResourceName = "TenantRate", FolderFullyQualifiedName = "Shared",
                        Type = UiPath.ResourceBuilder.Handlers.Overwrites.Models.OverwriteType.Reference
                    }
                }
            ]
        });

        var overwrites = await builder.GetBindingOverwritesAsync(Bindings);
        Assert.Equal("TenantRate", overwrites["asset.Rate"]["name"]);
        Assert.Equal("Shared", overwrites["asset.Rate"]["folderPath"]);
        await builder.ValidateBindingsAsync(Bindings);
        await Assert.ThrowsAsync<ValidationException>(() => builder.ValidateBindingsAsync(Bindings.Replace("\"Rate\"", "\"Missing\"")));

        await Assert.ThrowsAsync<ValidationException>(() => builder.GetBindingOverwritesAsync("{\"version\":\"9.0\",\"resources\":[]}"));
    }

    [Fact]
    public async Task ApplyTestConfiguration_PatchesTheOrchestratorWithTheInstallOverwrites()
    {
        using var host = new ResourceBuilderHost(connected: true);
        var builder = await host.OpenAsync(Guid.NewGuid());
        var projectKey = Guid.NewGuid();
        await builder.CreateProjectAsync(new ProjectCreateModel { Name = "Invoices", Type = "process", ProjectKey = projectKey, SolutionName = "Finance" });
        var processKey = (await builder.GetResourceKeyForProjectAsync(projectKey)).ResourceKey;
        var releaseKey = Guid.NewGuid();
        host.Serve("GET", "/projects/debug/overwrites$", new
        {
            resources = new[] { new { solutionResourceKey = processKey, reprovisioningIndex = 1, resourceKey = releaseKey.ToString(), resourceName = "Invoices", type = "Install" } }
        });
        host.Routes.Add(("POST", "PatchResourceOverwrites", _ => new HttpResponseMessage(HttpStatusCode.NoContent)));

        await builder.ApplyTestConfigurationAsync(default);

        var patch = host.Requests.Single(r => r.Url.Contains("PatchResourceOverwrites"));
        Assert.StartsWith("http://orchestrator.test/", patch.Url);
        Assert.Contains(releaseKey.ToString(), patch.Body);
    }

    [Fact]
    public async Task ImportProject_CopiesTheProjectArtefactsUnderTheNewProjectAndName()
    {
        using var host = new ResourceBuilderHost(connected: true);
        host.ServeNoDebugOverwrites();
        var sourceKey = Guid.NewGuid();
        var source = await host.OpenAsync(sourceKey);
        var sourceProject = Guid.NewGuid();
        await source.CreateProjectAsync(new ProjectCreateModel { Name = "Invoices", Type = "process", ProjectKey = sourceProject, SolutionName = "Finance" });
        var target = await host.OpenAsync(Guid.NewGuid());
        var newProject = Guid.NewGuid();

        await target.ImportProjectAsync(newProject, sourceKey, sourceProject, "{\"version\":\"2.0\",\"resources\":[]}", "Finance", "Treasury", "Payables", default);

        var imported = (await target.GetArtefactResourcesForProjectAsync(newProject)).Resources;
        Assert.Contains(imported, r => r.Kind == "process" && r.Name == "Payables");
        Assert.Contains("Treasury.process.Payables", host.Storages.Single(s => s.Value.Files.Count > 0 && s.Key != sourceKey.ToString() && !s.Key.StartsWith("profile")).Value.Read("solutionResourcesDefinition.json"));
    }
}
