using System.Text.Json;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Handlers.Deployments;
using UiPath.ResourceBuilder.Handlers.Projects;
using UiPath.ResourceBuilder.Mappings;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services;

namespace UiPath.ResourceBuilder.Clients.AutomationSolutions;

/// <summary>
/// Calls the solutions service for the current tenant and maps its answers to the library's own
/// models. When no client can be had (no service address, tenant or account), every call throws
/// DisconnectedException, which the readers answer from their embedded data.
/// </summary>
public class AutomationSolutionsClientProxy : IAutomationSolutionsClientProxy
{
    /// <summary>
    /// The settings entry that lists the first-party services and how to reach them.
    /// </summary>
    public const string FirstPartyServicesSetting = "firstPartyServices";

    private readonly IAutomationSolutionsClientFactory _clientFactory;
    private readonly IResourceBuilderAccessProvider _resourceBuilderAccessProvider;
    private readonly IIpRangeBypassSecretProvider _ipRangeBypassSecretProvider;
    private readonly ILogger<AutomationSolutionsClientProxy> _logger;

    public AutomationSolutionsClientProxy(
        IAutomationSolutionsClientFactory clientFactory,
        IResourceBuilderAccessProvider resourceBuilderAccessProvider,
        IIpRangeBypassSecretProvider ipRangeBypassSecretProvider,
        ILogger<AutomationSolutionsClientProxy> logger)
    {
        _clientFactory = clientFactory;
        _resourceBuilderAccessProvider = resourceBuilderAccessProvider;
        _ipRangeBypassSecretProvider = ipRangeBypassSecretProvider;
        _logger = logger;
    }

    public async Task<FirstPartyServiceConfigurationDto[]> GetFirstPartyServiceConfigurationAsync(CancellationToken token = default)
    {
        var client = await GetClientAsync(token);
        var settings = await client.Settings_GetSettingsAsync(cancellationToken: token);
        if (settings is null || !settings.TryGetValue(FirstPartyServicesSetting, out var services) || services is null)
        {
            return [];
        }

        var json = services is JsonElement element ? element.GetRawText() : JsonSerializer.Serialize(services);
        return JsonSerializer.Deserialize<FirstPartyServiceConfigurationDto[]>(json) ?? [];
    }

    public async Task<ProjectDebugResult> SolutionProjectsDebugSolutionAsync(
        Guid? tenantKey,
        ISolutionContext context,
        Guid? installationFolderKey = null,
        string? solutionRootFolderName = null,
        string? debugSessionId = null,
        Guid? packageVersionKey = null,
        bool? forceProvisioning = null,
        DisposableFileParameter? resourcesConfiguration = null,
        DisposableFileParameter? userDebugOverwrites = null,
        CancellationToken cancellationToken = default)
    {
        var client = await GetClientAsync(cancellationToken);
        var result = await client.SolutionProjects_DebugSolutionAsync(
            tenantKey ?? await GetTenantKeyAsync(cancellationToken),
            context.GetSolutionKey(),
            installationFolderKey,
            solutionRootFolderName,
            debugSessionId,
            packageVersionKey,
            forceProvisioning,
            ToFileParameter(resourcesConfiguration),
            ToFileParameter(userDebugOverwrites),
            cancellationToken);

        return new ProjectDebugResult
        {
            Complete = result.Complete,
            FolderId = result.FolderId,
            InternalFolderId = result.InternalFolderId,
            FolderKey = result.FolderKey,
            FolderDisplayName = result.FolderDisplayName,
            FolderFullyQualifiedName = result.FolderFullyQualifiedName
        };
    }

    public async Task<IList<ServiceTranslations>> TranslationsGetAsync(string? lang = null, CancellationToken cancellationToken = default)
    {
        var client = await GetClientAsync(cancellationToken);
        return [.. await client.Translations_GetAsync(lang, cancellationToken: cancellationToken) ?? []];
    }

    public async Task<IList<ResourceMetadata>> MetadataGetAsync(CancellationToken cancellationToken = default)
    {
        var client = await GetClientAsync(cancellationToken);
        return [.. (await client.Metadata_GetAsync(cancellationToken: cancellationToken) ?? []).Select(Mapper.Map)];
    }

    public async Task SolutionProjectsDeleteAsync(ISolutionContext context, CancellationToken cancellationToken = default)
    {
        var client = await GetClientAsync(cancellationToken);
        await client.SolutionProjects_DeleteAsync(await GetTenantKeyAsync(cancellationToken), context.GetSolutionKey(), cancellationToken);
    }

    public async Task<IList<PublishLocationDto>> PackagesGetPublishLocationsAsync(CancellationToken cancellationToken = default)
    {
        var client = await GetClientAsync(cancellationToken);
        return [.. (await client.Packages_GetPublishLocationsAsync(cancellationToken: cancellationToken) ?? []).Select(Mapper.Map)];
    }

    public async Task<IList<Handlers.Overwrites.Models.ResourceOverwrite>> SolutionProjectsGetDebugOverwritesAsync(ISolutionContext context, CancellationToken cancellationToken = default)
    {
        var client = await GetClientAsync(cancellationToken);
        var result = await client.SolutionProjects_GetDebugOverwritesAsync(await GetTenantKeyAsync(cancellationToken), context.GetSolutionKey(), cancellationToken);
        return [.. (result?.Resources ?? []).Select(Mapper.Map)];
    }

    public async Task<DeploymentResultDto> DeploymentDeployAsync(
        Guid packageVersionKey,
        Guid? InstallationFolderKey,
        string folderFQN,
        List<Handlers.Overwrites.Models.ResourceOverwrite> overwrites,
        CancellationToken cancellationToken = default)
    {
        var client = await GetClientAsync(cancellationToken);
        var deployment = await client.Deployments_DeployAsync(new DeploymentAutoRequest
        {
            PackageVersionKey = packageVersionKey,
            InstallationFolderKey = InstallationFolderKey,
            FolderFullyQualifiedName = folderFQN,
            Overwrites = [.. overwrites.Select(Mapper.Map)]
        }, cancellationToken: cancellationToken);

        return Mapper.Map(deployment);
    }

    private async Task<IAutomationSolutionsClient> GetClientAsync(CancellationToken cancellationToken)
    {
        var client = await _clientFactory.GetClient(_resourceBuilderAccessProvider, _ipRangeBypassSecretProvider, cancellationToken);
        if (client is null)
        {
            _logger.LogInformation("No Automation Solutions client; working disconnected.");
            throw new DisconnectedException();
        }

        return client;
    }

    private async Task<Guid> GetTenantKeyAsync(CancellationToken cancellationToken)
        => await _resourceBuilderAccessProvider.GetTenantKeyAsync(cancellationToken)
           ?? throw new InvalidOperationException("Tenant key must be set.");

    private static FileParameter? ToFileParameter(DisposableFileParameter? parameter)
        => parameter is null ? null : new FileParameter(parameter.Data, parameter.FileName, parameter.ContentType);
}
