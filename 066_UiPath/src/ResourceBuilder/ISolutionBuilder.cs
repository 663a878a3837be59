using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Handlers.Files;
using UiPath.ResourceBuilder.Handlers.Deployments;
using UiPath.ResourceBuilder.Handlers.Projects;
using UiPath.ResourceBuilder.Handlers.Overwrites;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Models.Response;

namespace UiPath.ResourceBuilder;

/// <summary>
/// Works on a single solution, exposed through Context, and is obtained from
/// ISolutionBuilderFactory.CreateAsync. It supports both sync and async disposal, and whoever
/// creates it owns disposing it. Prefer await using so that DisposeAsync runs.
/// </summary>
public interface ISolutionBuilder : IAsyncDisposable, IDisposable
{
    /// <summary>
    /// The solution that every member acts on. Members such as GetEntitiesAsync,
    /// DeleteSolutionAsync and ApplyTestConfigurationAsync take no solution argument and work only
    /// on this context.
    /// </summary>
    ISolutionContext Context { get; }

    /// <summary>
    /// Resources are identified by string keys here and in the configuration and delete members.
    /// Projects are identified by Guid keys.
    /// </summary>
    Task<SolutionResource> GetResourceAsync(string resourceKey, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets the solution resource overwrites
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    Task<SolutionOverwritesDto> GetResourceOverwritesAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Edits multiple solution resource overwrites
    /// </summary>
    /// <param name="overwritesModel">The overwrites to edit</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    Task EditOverwritesAsync(EditOverwritesModel overwritesModel, CancellationToken cancellationToken = default);

    /// <summary>
    /// Edits a solution resource overwrite
    /// </summary>
    /// <param name="overwriteModel">The overwrites to edit</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    Task<ResourceOverwriteData> EditOverwriteAsync(ResourceOverwriteModel overwriteModel, CancellationToken cancellationToken = default);

    /// <summary>
    /// Adds a resource to a solution or updated an existing one.
    /// </summary>
    /// <param name="resourceReference">The reference to the resource to be added.</param>
    /// <param name="updateConfirmation">Update only configuration or overwrite the entire resource.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    Task<AddOrUpdateResourceToSolutionResponse> AddOrUpdateResourceToSolutionAsync(ResourceReferenceModel resourceReference, bool updateConfirmation, CancellationToken cancellationToken = default);

    /// <summary>
    /// Like GetConfigurationAsync, but takes a ResourceReferenceModel instead of a resource key.
    /// This is the same model that AddOrUpdateResourceToSolutionAsync accepts.
    /// </summary>
    Task<ResourceConfiguration> RetrieveConfigurationAsync(ResourceReferenceModel resourceReference, CancellationToken cancellationToken = default);

    /// <summary>
    /// Updates a resource with the provided details.
    /// </summary>
    /// <param name="projectKey">The resource identifier, generally the solution project key.</param>
    /// <param name="kind">The kind of resource.</param>
    /// <param name="resourceUpdate">The details of resource being updated.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    Task UpdateResourceAsync(Guid projectKey, string kind, ResourceUpdateModel resourceUpdate, CancellationToken cancellationToken = default);

    /// <summary>
    /// Create a new resource entry in the solution.
    /// </summary>
    /// <param name="model">The create details of resource being created.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The created resource.</returns>
    Task<SolutionResource> CreateVirtualResourceAsync(VirtualResourceCreateModel model, CancellationToken cancellationToken = default);

    /// <summary>
    /// Get the resource configuration.
    /// </summary>
    /// <param name="resourceKey">The resource key.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The resource configuration.</returns>
    Task<ResourceConfiguration> GetConfigurationAsync(string resourceKey, CancellationToken cancellationToken = default);

    /// <summary>
    /// Update the resource configuration.
    /// </summary>
    /// <param name="resourceKey">The resource key.</param>
    /// <param name="properties">The properties dictionary</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The updated resource configuration.</returns>
    Task<ResourceConfiguration> UpdateConfigurationAsync(string resourceKey, Dictionary<string, object> properties, CancellationToken cancellationToken = default);

    /// <summary>
    /// Updates the resource configuration with data from an associated reference file.
    /// </summary>
    /// <param name="resourceKey">The unique identifier of the resource.</param>
    /// <param name="cancellationToken">A cancellation token used to cancel the operation.</param>
    /// <returns>Returns the updated resource configuration.</returns>
    Task<ResourceConfiguration> SyncConfigurationFromReferenceAsync(string resourceKey, CancellationToken cancellationToken = default);

    /// <summary>
    /// Download a folder as a file
    /// </summary>
    /// <param name="resourceKey">The resource key.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    Task<DownloadFileResult> DownloadResourceFileAsync(string resourceKey, CancellationToken cancellationToken);

    /// <summary>
    /// Deletes a resource from a solution.
    /// </summary>
    /// <param name="resourceKey">The select resource to delete from the solution.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    Task DeleteSolutionResourceAsync(string resourceKey, CancellationToken cancellationToken = default);

    /// <summary>
    /// Deletes an automation solution.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    Task DeleteSolutionAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Searches for resources by kind.
    /// </summary>
    /// <param name="kind">The kind of resources to search for.</param>
    /// <param name="types">Further filter by type. Omit to search by kind only.</param>
    /// <param name="searchTerm">Search by name or description of resource.</param>
    /// <param name="pageCursor">The cursor token returned from the previous page request. Leave empty for the first request.</param>
    /// <param name="pageSize">Limit the amount of items per page. Default: 20, Max: 200. Items in Solution will be returned first in the results.</param>
    /// <param name="projectkey">Either the backing project key from the Automation Suite Provider or the solution resource key (different for different types). Leave blank for resources in cloud.</param>
    /// <param name="includeSolutionResources">When true, will also include existing resources that are in the solution.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A list of search results.</returns>
    Task<ResourceSearchResult> SearchResourcesAsync(string kind, string[] types = null, string searchTerm = null, string pageCursor = null, int? pageSize = null,
        Guid? projectkey = null, bool includeSolutionResources = false, CancellationToken cancellationToken = default);

    /// <summary>
    /// Updates the solution details of the reference solution.
    /// </summary>
    Task UpdateSolutionAsync(SolutionUpdateModel model, CancellationToken cancellationToken = default);

    /// <summary>
    /// Creates a new project in the solution's Projects folder.
    /// </summary>
    /// <param name="model">The project creation details.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    Task CreateProjectAsync(ProjectCreateModel model, CancellationToken cancellationToken = default);

    /// <summary>
    /// Copies a project from a source solution into this one. The caller supplies newProjectKey.
    /// The source solution and project are given by both key and name. All string arguments and the
    /// cancellation token are required and have no defaults.
    /// </summary>
    Task ImportProjectAsync(
        Guid newProjectKey,
        Guid sourceImportSolutionKey,
        Guid sourceImportProjectKey,
        string bindingsJson,
        string sourceImportSolutionName,
        string newSolutionName,
        string newProjectName,
        CancellationToken cancellationToken);

    /// <summary>
    /// Edits the details of an existing project in the solution.
    /// </summary>
    /// <param name="projectKey">The identifier of the project to edit.</param>
    /// <param name="projectDetails">The new project details.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    Task EditProjectAsync(Guid projectKey, ProjectDetailsModel projectDetails, CancellationToken
    cancellationToken = default);

    /// <summary>
    /// Deletes a project from a solution.
    /// </summary>
    /// <param name="projectKey">The project key to delete.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    Task DeleteProjectAsync(Guid projectKey, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets top-level entities from the currently loaded solution.
    /// This method reads solution.json files directly from individual .uis files
    /// without loading the full solution archive.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A solution with top-level entities whose resources have been resolved against the solution.</returns>
    Task<SolutionEntities> GetEntitiesAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets exportable items from the currently loaded solution, resolving all referenced resources and their transitive dependencies.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>An ExportableSolutionItems object containing entities, resources, and projects that can be exported.</returns>
    Task<ExportableSolutionItems> GetExportableItemsAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Validates the solution resources against the Result of GetArtefactResourcesForProjectAsync
    /// by using GetEntitiesAsync()
    /// </summary>
    /// <returns>Returns the validation result of the solution level resources.</returns>
    Task<ValidatedSolutionResources> ValidateSolutionResourcesAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Debug a project by deleting the old install folder and then trigger new deploy using solution deployment
    /// </summary>
    Task<ProjectDebugResult> DebugProjectAsync(Guid installationFolderKey, string solutionRootFolderName,
        string debugSessionId, Guid? packageVersionKey, bool forceProvisioning, CancellationToken cancellationToken);

    /// <summary>
    /// Takes no arguments besides the token, so it acts only on the solution in Context. The
    /// cancellation token has no default and must be passed.
    /// </summary>
    Task ApplyTestConfigurationAsync(CancellationToken cancellationToken);

    /// <summary>
    /// The project-scoped counterpart of GetEntitiesAsync, returning the same SolutionEntities
    /// shape. ValidateSolutionResourcesAsync compares solution resources against this result.
    /// </summary>
    Task<SolutionEntities> GetArtefactResourcesForProjectAsync(Guid projectKey,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Maps a project's Guid key to its ProjectResourceKey, bridging the Guid keys used for
    /// projects and the keys used for resources.
    /// </summary>
    Task<ProjectResourceKey> GetResourceKeyForProjectAsync(Guid projectKey, CancellationToken cancellationToken = default);

    /// <summary>
    /// folderKey is optional and defaults to null.
    /// </summary>
    Task<DeploymentEntities> GetDeploymentEntitiesAsync(
        Guid? folderKey = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike SearchResourcesAsync, the kind, type and searchTerm filters here are positional with
    /// no defaults, and the cancellation token must be passed.
    /// </summary>
    Task<DeploymentResourcesResponse> GetDeploymentResourceAsync(string kind, string type, string searchTerm,
        CancellationToken cancellationToken);

    /// <summary>
    /// Returns statistics for the solution in Context; the only input is the token.
    /// </summary>
    Task<IList<ResourceStats>> GetResourceStatsAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets the current InstallationPacks or overwrites the solution resource overwrites based on a change in bindings
    /// </summary>
    /// <param name="bindingsJson">Updated bindings json</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    Task<Dictionary<string, Dictionary<string,string>>> GetBindingOverwritesAsync(string bindingsJson, CancellationToken cancellationToken = default);

    /// <summary>
    /// Validates a bindings JSON against the solution entities.
    /// </summary>
    /// <param name="bindingsJson">Updated bindings JSON</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    Task ValidateBindingsAsync(string bindingsJson, CancellationToken cancellationToken = default);

    /// <summary>
    /// Get overwrite reference for deploy (Installation Pack bindings and legacy Deploy Tool overwrites)
    /// </summary>
    /// <param name="resourceKey">The resource key to fetch from overwrites</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>Returns an object with an almost flattened overwrite value depending on the Resource(service/app) configuration</returns>
    Task<Overwrite?> GetResourceDebugReferenceAsync(string resourceKey, CancellationToken cancellationToken);

    /// <summary>
    /// packageVersionKey is required, while installationFolderKey may be null. folderFQN and
    /// authenticationInfo are always passed.
    /// </summary>
    Task<DeploymentResultDto> DeploymentDeployAsync(
        Guid packageVersionKey,
        Guid? installationFolderKey,
        string folderFQN,
        AuthenticationInfo authenticationInfo,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the full SolutionProjectsModel in one call. The cancellation token has no default.
    /// </summary>
    Task ReconcileProjectsAsync(SolutionProjectsModel solutionProjects, CancellationToken cancellationToken);

    /// <summary>
    /// Accepts the same ExportableSolutionItems type as ImportResourcesToSolutionAsync, so a single
    /// set of items can be validated and then imported.
    /// </summary>
    Task<ValidateImportResult> ValidateImportAsync(ExportableSolutionItems exportableItems,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// importSolutionKey is nullable and defaults to null. The items come from an
    /// ExportableSolutionItems, as returned by the GetExportableItemsAsync overloads.
    /// </summary>
    Task ImportResourcesToSolutionAsync(ExportableSolutionItems exportableItems, Guid? importSolutionKey,
        CancellationToken cancellationToken = default);
}
