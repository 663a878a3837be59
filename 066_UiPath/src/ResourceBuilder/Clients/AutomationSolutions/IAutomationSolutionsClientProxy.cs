/*
 * Lists the calls made to the automation solutions service: reading first-party service
 * configuration, translations, resource metadata and publish locations; debugging and deleting
 * solution projects; reading debug overwrites; and deploying a package version. Every method
 * returns a task and takes an optional cancellation token.
 */
using UiPath.ResourceBuilder.Handlers.Deployments;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Handlers.Projects;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services;

namespace UiPath.ResourceBuilder.Clients.AutomationSolutions;

public interface IAutomationSolutionsClientProxy
{
    Task<FirstPartyServiceConfigurationDto[]> GetFirstPartyServiceConfigurationAsync(
        CancellationToken token = default);

    /// <summary>
    /// Only tenantKey and context are required, and every other argument defaults to null, so
    /// callers pass just the options they set. The two file parameters carry the resources
    /// configuration and the user debug overwrites.
    /// </summary>
    Task<ProjectDebugResult> SolutionProjectsDebugSolutionAsync(
        Guid? tenantKey,
        ISolutionContext context,
        Guid? installationFolderKey = null,
        string? solutionRootFolderName = null,
        string? debugSessionId = null,
        Guid? packageVersionKey = null,
        bool? forceProvisioning = null,
        DisposableFileParameter? resourcesConfiguration = null,
        DisposableFileParameter? userDebugOverwrites = null,
        CancellationToken cancellationToken = default);

    Task<IList<ServiceTranslations>> TranslationsGetAsync(
        string? lang = null,
        CancellationToken cancellationToken = default);

    Task<IList<ResourceMetadata>> MetadataGetAsync(
        CancellationToken cancellationToken = default);

    Task SolutionProjectsDeleteAsync(
        ISolutionContext context,
        CancellationToken cancellationToken = default);

    Task<IList<PublishLocationDto>> PackagesGetPublishLocationsAsync(
        CancellationToken cancellationToken = default);

    Task<IList<Handlers.Overwrites.Models.ResourceOverwrite>> SolutionProjectsGetDebugOverwritesAsync(
        ISolutionContext context,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The installation folder key may be null, while the package version key, folderFQN and the
    /// overwrite list are required.
    /// </summary>
    Task<DeploymentResultDto> DeploymentDeployAsync(
        Guid packageVersionKey,
        Guid? InstallationFolderKey,
        string folderFQN,
        List<Handlers.Overwrites.Models.ResourceOverwrite> overwrites,
        CancellationToken cancellationToken = default);
}
