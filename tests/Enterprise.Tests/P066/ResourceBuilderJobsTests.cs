using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UiPath.Solutions.Core.Abstractions;
using Xunit;

namespace Enterprise.Tests.P066;

/// <summary>
/// The jobs of the resource builder that need no solution.
/// </summary>
public class ResourceBuilderJobsTests
{
    [Fact]
    public async Task Metadata_Disconnected_ComesFromTheEmbeddedCatalogue()
    {
        using var host = new ResourceBuilderHost();

        var metadata = await host.ResourceBuilder.GetResourceMetadataAsync();

        Assert.Contains(metadata, m => m.Kind == "process" && m.Type == "process");
        Assert.Contains(metadata, m => m.Kind == "asset" && m.Versions.Single().Version.Uri == "orchestrator/v1");
    }

    [Fact]
    public async Task Metadata_Connected_ComesFromTheSolutionsServiceMappedToTheLibraryModel()
    {
        using var host = new ResourceBuilderHost(connected: true);
        host.Serve("GET", "/api/metadata$", new[]
        {
            new
            {
                kind = "bucket",
                versions = new[]
                {
                    new
                    {
                        version = new { uri = "orchestrator/v2", isCurrent = true },
                        scope = "Tenant",
                        replaceOption = "SameName",
                        visibleInDesigner = true,
                        spec = new[] { new { property = "name", type = "string", required = true, lookupStrategy = "Target" } }
                    }
                }
            }
        });

        var bucket = (await host.ResourceBuilder.GetResourceMetadataAsync()).Single();

        Assert.Equal("bucket", bucket.Kind);
        var version = bucket.Versions.Single();
        Assert.Equal(ResourceScope.Tenant, version.Scope);
        Assert.Equal(ReplaceOption.SameName, version.ReplaceOption);
        Assert.Equal(LookupStrategy.Target, version.Spec.Single().LookupStrategy);
        Assert.Contains(host.Requests, r => r.Url == "http://solutions.test/api/metadata");
    }

    [Fact]
    public async Task Translations_FallBackToTheEmbeddedEnglishWhenTheServiceFails()
    {
        using var host = new ResourceBuilderHost(connected: true);
        host.Serve("GET", "/api/translations", "down", HttpStatusCode.InternalServerError);

        var translations = await host.ResourceBuilder.GetTranslationsAsync("fr-FR");

        Assert.Contains(translations, t => t.ResourceKey == "orchestrator_asset.kind.singular" && t.ResourceValue == "Asset");
        await Assert.ThrowsAsync<ArgumentException>(() => host.ResourceBuilder.GetTranslationsAsync(" "));
    }

    [Fact]
    public async Task Translations_Connected_AreTheServiceAnswer()
    {
        using var host = new ResourceBuilderHost(connected: true);
        host.Serve("GET", "/api/translations\\?lang=de", new[] { new { resourceKey = "k", resourceValue = "Wert" } });

        var translations = await host.ResourceBuilder.GetTranslationsAsync("de");

        Assert.Equal("Wert", translations.Single().ResourceValue);
    }

    [Fact]
    public async Task ValidateSolutionDefinition_TellsAReadableFileFromABrokenOne()
    {
        using var host = new ResourceBuilderHost();
        var valid = $"{{\"key\":\"{Guid.NewGuid()}\",\"docVersion\":\"1.0.0\",\"resources\":[],\"folders\":[]}}";

        Assert.True((await host.ResourceBuilder.ValidateSolutionDefinitionAsync(new MemoryStream(Encoding.UTF8.GetBytes(valid)))).IsValid);
        Assert.False((await host.ResourceBuilder.ValidateSolutionDefinitionAsync(new MemoryStream(Encoding.UTF8.GetBytes("{not json")))).IsValid);
    }

    [Fact]
    public async Task ValidateResourceDefinition_TellsAReadableResourceFileFromABrokenOne()
    {
        using var host = new ResourceBuilderHost();
        var builder = (UiPath.ResourceBuilder.SolutionBuilder)await host.OpenAsync(Guid.NewGuid());
        var valid = "{\"key\":\"Finance.asset.Rate\",\"name\":\"Rate\",\"kind\":\"asset\",\"apiVersion\":\"orchestrator/v1\",\"spec\":{}}";

        Assert.True((await builder.ValidateResourceDefinitionAsync(new MemoryStream(Encoding.UTF8.GetBytes(valid)))).IsValid);
        Assert.False((await builder.ValidateResourceDefinitionAsync(new MemoryStream(Encoding.UTF8.GetBytes("{not json")))).IsValid);
    }

    [Fact]
    public async Task PublishLocations_AreReadFromTheSolutionsService()
    {
        using var host = new ResourceBuilderHost(connected: true);
        var key = Guid.NewGuid();
        host.Serve("GET", "/api/packages/publish-locations$", new[] { new { key = key.ToString(), name = "Shared", isPersonalWorkspace = false } });

        var location = (await host.ResourceBuilder.GetAvailablePublishLocationsAsync()).Single();

        Assert.Equal(("Shared", key), (location.Name, location.Key));
    }

    [Fact]
    public async Task PublishLocations_Disconnected_Fail()
    {
        using var host = new ResourceBuilderHost();

        await Assert.ThrowsAsync<UiPath.ResourceBuilder.Exceptions.DisconnectedException>(() => host.ResourceBuilder.GetAvailablePublishLocationsAsync());
    }

    [Fact]
    public async Task Settings_HoldTheProjectsConfiguration()
    {
        using var host = new ResourceBuilderHost();

        var settings = await host.ResourceBuilder.GetSettingsAsync();

        Assert.NotNull(settings["projectsConfiguration"]);
    }
}
