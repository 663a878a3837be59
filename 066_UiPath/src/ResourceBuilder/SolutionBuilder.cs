using System.Diagnostics.CodeAnalysis;

using FluentValidation.Results;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Bindings;
using UiPath.ResourceBuilder.Handlers.Deployments;
using UiPath.ResourceBuilder.Handlers.Files;
using UiPath.ResourceBuilder.Handlers.Overwrites;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Handlers.Projects;
using UiPath.ResourceBuilder.Handlers.Resources;
using UiPath.ResourceBuilder.Handlers.Solutions;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Internal;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services;
using UiPath.ResourceBuilder.Services.Bindings;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Abstractions.Bindings;

using static UiPath.Solutions.Core.Validation;
using Overwrite = UiPath.ResourceBuilder.Handlers.Overwrites.Models.Overwrite;

namespace UiPath.ResourceBuilder;

/// <summary>
/// The solution builder.
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class SolutionBuilder : ISolutionBuilder
{
    private readonly IServiceProvider _serviceProvider;
    private readonly Lazy<IBindingsMetadataSerializer> _lazyBindingsSerializer;
    private readonly ISolutionContext _context;
    private bool _disposed;

    /// <summary>
    /// Initializes a new instance of the <see cref="SolutionBuilder"/> class.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <param name="context">The solution context.</param>
    public SolutionBuilder(
        IServiceProvider serviceProvider,
        ISolutionContext context)
    {
        _serviceProvider = serviceProvider;
        _context = context;
        // The serializer is resolved on first use only, so builders that never touch bindings
        // never ask the container for it; a missing registration surfaces then, not at
        // construction.
        _lazyBindingsSerializer = new Lazy<IBindingsMetadataSerializer>(serviceProvider.GetRequiredService<IBindingsMetadataSerializer>);
    }

    /// <summary>
    /// Gets the context.
    /// </summary>
    public ISolutionContext Context => _context;

    /// <summary>
    /// The default page size.
    /// </summary>
    public const int DefaultPageSize = 100;

    /// <summary>
    /// Disposes the solution builder.
    /// </summary>
    public void Dispose()
    {
        // Repeated disposal is a no-op, so the pending changes are saved at most once per
        // successful disposal.
        if (_disposed)
        {
            return;
        }

        // Dispose blocks on the asynchronous save, so it must not be called on a thread whose
        // synchronization context the save would need to resume on, or it can deadlock; prefer
        // DisposeAsync where the caller is asynchronous.
        _context
            .SaveChangesAsync()
            .GetAwaiter()
            .GetResult();
        // The flag is set only after the save returns, so a save that throws leaves the builder
        // undisposed and a later Dispose or DisposeAsync will attempt the save again.
        _disposed = true;
    }

    /// <summary>
    /// Disposes the solution builder asynchronously.
    /// </summary>
    /// <returns>Returns a task.</returns>
    public async ValueTask DisposeAsync()
    {
        // Same guard as Dispose: once a save has succeeded, further disposal calls do nothing.
        if (_disposed)
        {
            return;
        }

        await _context.SaveChangesAsync();
        // Set after the awaited save so that a failed save can be retried by disposing again.
        _disposed = true;
    }

    /// <summary>
    /// Gets a resource from the solution.
    /// </summary>
    /// <param name="resourceKey">The resource key to retrieve.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>Returns the resource if it exists in the solution, otherwise fails with a specific exception.</returns>
    /// <exception cref="ArgumentNullException">Thrown in case of null arguments.</exception>
    /// <exception cref="SolutionResourceException">Thrown when the resource is not present in the solution or is not supported.</exception>
    public async Task<SolutionResource> GetResourceAsync(string resourceKey, CancellationToken cancellationToken = default)
    {
        // Blank keys are rejected here rather than passed to the handler; this is a read, so it
        // works on read-only contexts too.
        ArgumentException.ThrowIfNullOrWhiteSpace(resourceKey);

        var response = await _serviceProvider.SendRequestAsync<ResourceDefinitionRequest, SolutionResource>(request: new ResourceDefinitionRequest(_context, resourceKey), cancellationToken: cancellationToken);
        return response;
    }

    /// <summary>
    /// Adds or updates a resource in the solution file.
    /// </summary>
    /// <param name="resourceReference">The resource reference model.</param>
    /// <param name="updateConfirmation">Skip the prompt.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>Returns the resource.</returns>
    /// <exception cref="ArgumentNullException">Fails if a null resource is provided.</exception>
    /// <exception cref="SolutionResourceException">Thrown if the resource is invalid.</exception>
    public async Task<AddOrUpdateResourceToSolutionResponse> AddOrUpdateResourceToSolutionAsync(
        [NotNull] ResourceReferenceModel resourceReference,
        bool updateConfirmation,
        CancellationToken cancellationToken = default)
    {
        // Null is checked before the read-only check, so a null argument reports
        // ArgumentNullException even on a read-only context.
        ArgumentNullException.ThrowIfNull(resourceReference);
        ThrowIfReadOnlyContext(_context);
        var response = await _serviceProvider.SendCommandAsync<AddOrUpdateResourceToSolutionCommand, AddOrUpdateResourceToSolutionResponse>(request: new AddOrUpdateResourceToSolutionCommand(_context, resourceReference, updateConfirmation), cancellationToken: cancellationToken);
        return response;
    }

    /// <summary>
    /// Retrieves the configuration of a resource.
    /// </summary>
    /// <param name="resourceReference">The resource reference.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>Returns the configuration of the resource.</returns>
    /// <exception cref="ArgumentNullException">Fails with a <see cref="ArgumentNullException"/> if the <paramref name="resourceReference"/> argument is null.</exception>
    public async Task<ResourceConfiguration> RetrieveConfigurationAsync([NotNull] ResourceReferenceModel resourceReference, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(resourceReference);

        // Read operation: no read-only check, so configuration can be retrieved from a read-only
        // solution.
        var response = await _serviceProvider.SendRequestAsync<RetrieveConfigurationRequest, ResourceConfiguration>(request: new(_context, resourceReference), cancellationToken: cancellationToken);
        return response;
    }

    /// <summary>
    /// Updates a resource data in the solution.
    /// </summary>
    /// <param name="projectKey">The project key in the context of which to identify the resource.</param>
    /// <param name="kind">This resource type.</param>
    /// <param name="resourceUpdate">The updates.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <exception cref="SolutionResourceException">Fails with a <see cref="SolutionResourceException"/> if the project is not found.</exception>
    /// <exception cref="ArgumentNullException">Fails with a <see cref="ArgumentNullException"/> if the <paramref name="resourceUpdate"/> argument is null.</exception>
    public async Task UpdateResourceAsync(Guid projectKey, string kind, [NotNull] ResourceUpdateModel resourceUpdate, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(resourceUpdate);
        ThrowIfReadOnlyContext(_context);
        await _serviceProvider.SendCommandAsync<UpdateResourceCommand>(request: new(_context, projectKey, kind, resourceUpdate), cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Creates a virtual resource.
    /// </summary>
    /// <param name="model">The virtual resource data.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>Returns the virtual resource.</returns>
    /// <exception cref="ArgumentNullException">Fails with a <see cref="ArgumentNullException"/> if the <paramref name="model"/> argument is null.</exception>
    public async Task<SolutionResource> CreateVirtualResourceAsync([NotNull] VirtualResourceCreateModel model, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(model);
        ThrowIfReadOnlyContext(_context);

        // Only the kind, type and API version of the model are forwarded to the command.
        return await _serviceProvider.SendCommandAsync<CreateVirtualResourceCommand, SolutionResource>(request: new(_context, model.Kind, model.Type, model.ApiVersion),
            cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Gets the configuration of a resource.
    /// </summary>
    /// <param name="resourceKey">The resource key.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <exception cref="ArgumentNullException">Fails with a <see cref="ArgumentNullException"/> if the <paramref name="resourceKey"/> argument is null.</exception>
    /// <exception cref="ArgumentException">Fails with a <see cref="ArgumentException"/> if the <paramref name="resourceKey"/> argument is null, empty or whitespace.</exception>
    /// <exception cref="SolutionResourceException">Fails with a <see cref="SolutionResourceException"/> if the project is not found.</exception>
    public async Task<ResourceConfiguration> GetConfigurationAsync(string resourceKey, CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(resourceKey);

        var response = await _serviceProvider.SendRequestAsync<ResourceConfigurationRequest, ResourceConfiguration>(request: new ResourceConfigurationRequest(_context, resourceKey), cancellationToken: cancellationToken);
        return response;
    }

    /// <summary>
    /// Updates the configuration properties for a resource.
    /// </summary>
    /// <param name="resourceKey">The resource key.</param>
    /// <param name="properties">The collection of properties to update.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>Returns the resource configuration.</returns>
    /// <exception cref="ArgumentNullException">Fails with a <see cref="ArgumentNullException"/> if the <paramref name="resourceKey"/> or <paramref name="properties"/> arguments are null.</exception>
    /// <exception cref="ArgumentException">Fails with a <see cref="ArgumentException"/> if the <paramref name="resourceKey"/> argument is null, empty or whitespace.</exception>
    /// <exception cref="SolutionResourceException">Fails with a <see cref="SolutionResourceException"/> if the resource is not found.</exception>
    public async Task<ResourceConfiguration> UpdateConfigurationAsync(
        string resourceKey,
        Dictionary<string, object> properties,
        CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(resourceKey);
        ArgumentNullException.ThrowIfNull(properties);
        ThrowIfReadOnlyContext(_context);

        // Each dictionary entry becomes one ConfigurationProperty; dictionary keys are unique, so
        // a property cannot be updated twice in one call, and an empty dictionary sends an empty
        // list.
        var propertiesChanged = properties
            .Select(x => new ConfigurationProperty { Property = x.Key, ConfiguredValue = x.Value })
            .ToList();

        // The read-only and argument checks above run first, so the command is sent only with a
        // non-blank key and a non-null property set.
        var response = await _serviceProvider.SendCommandAsync<UpdateResourceConfigurationCommand, ResourceConfiguration>(request: new(_context, resourceKey) { Properties = propertiesChanged }, cancellationToken);
        return response;
    }

    /// <summary>
    /// Synchronizes the configuration between the referenced file and associated resources.
    /// </summary>
    /// <param name="resourceKey">The resource key.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>Returns the resource configuration.</returns>
    /// <exception cref="ArgumentNullException">Fails with a <see cref="ArgumentNullException"/> if the <paramref name="resourceKey"/> argument is null.</exception>
    /// <exception cref="ArgumentException">Fails with a <see cref="ArgumentException"/> if the <paramref name="resourceKey"/> argument is null, empty or whitespace.</exception>
    /// <exception cref="SolutionResourceException">Fails with a <see cref="SolutionResourceException"/> if the resource or reference is not found.</exception>
    public async Task<ResourceConfiguration> SyncConfigurationFromReferenceAsync(
        string resourceKey,
        CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(resourceKey);
        ThrowIfReadOnlyContext(_context);

        // Mutates the resource configuration, hence the read-only check above.
        var response = await _serviceProvider.SendCommandAsync<SyncResourceConfigurationBasedOnOverwriteCommand, ResourceConfiguration>(request: new(Context, resourceKey), cancellationToken: cancellationToken);
        return response;
    }

    /// <summary>
    /// Download the resource file.
    /// </summary>
    /// <param name="resourceKey">The resource key.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns> The file to be downloaded.</returns>
    /// <exception cref="ArgumentNullException">Fails with a <see cref="ArgumentNullException"/> if the <paramref name="resourceKey"/> argument is null.</exception>
    /// <exception cref="ArgumentException">Fails with a <see cref="ArgumentException"/> if the <paramref name="resourceKey"/> argument is null, empty or whitespace.</exception>
    /// <exception cref="SolutionResourceException">Fails with a <see cref="SolutionResourceException"/> if the project is not found.</exception>
    public async Task<DownloadFileResult> DownloadResourceFileAsync(string resourceKey, CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(resourceKey);

        // Although sent as a command, downloading does not check for a read-only context.
        var result = await _serviceProvider.SendCommandAsync<DownloadResourceFileCommand, DownloadFileResult>(request: new DownloadResourceFileCommand(_context, resourceKey), cancellationToken: cancellationToken);
        return result;
    }

    /// <summary>
    /// Deletes a resource from the solution.
    /// </summary>
    /// <param name="resourceKey">The resource key.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <exception cref="ArgumentNullException">Fails with a <see cref="ArgumentNullException"/> if the <paramref name="resourceKey"/> argument is null.</exception>
    /// <exception cref="SolutionResourceException">Fails with a <see cref="SolutionResourceException"/> if the project is not found.</exception>
    public async Task DeleteSolutionResourceAsync(string resourceKey, CancellationToken cancellationToken = default)
    {
        // The key is validated before the read-only check, so a blank key reports
        // ArgumentException first.
        ArgumentException.ThrowIfNullOrWhiteSpace(resourceKey);
        ThrowIfReadOnlyContext(_context);

        await _serviceProvider.SendCommandAsync<DeleteSolutionResourceCommand>(request: new DeleteSolutionResourceCommand(_context, resourceKey), cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Search resources of a particular kind available in the indexer.
    /// Not all resources are yet supported for search and the kind list is limited.
    /// Currently supported resource kind searches are asset and process.
    /// Asset search will return type - Text, Bool, Integer and Credential.
    /// Process search will return type - Agent.
    /// </summary>
    /// <param name="kind">The kind of resource to search.</param>
    /// <param name="types">The sub type of resource.</param>
    /// <param name="searchTerm">The search term to search.</param>
    /// <param name="pageCursor">The cursor of the page.</param>
    /// <param name="pageSize">The size of the page.</param>
    /// <param name="projectKey">The project key.</param>
    /// <param name="includeSolutionResources">Indicates if resources from current solution should be returned.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>Returns the matched resources records.</returns>
    public async Task<ResourceSearchResult> SearchResourcesAsync(
        string kind,
        string[] types = null,
        string searchTerm = null,
        string pageCursor = null,
        int? pageSize = null,
        Guid? projectKey = null,
        bool includeSolutionResources = false,
        CancellationToken cancellationToken = default)
    {
        // A null page size falls back to DefaultPageSize (100); an explicit value, including zero
        // or negative, is passed through unchanged.
        var request = new ResourcesSearchRequest(Context, kind)
        {
            PageSize = pageSize ?? DefaultPageSize,
            Types = types,
            SearchTerm = searchTerm,
            ProjectKey = projectKey,
            Cursor = ResourceSearchCursor.FromBase64String(pageCursor),
            IncludeSolutionResources = includeSolutionResources
        };
        var result = await _serviceProvider.SendRequestAsync<ResourcesSearchRequest, ResourceSearchResult>(request, cancellationToken);
        return result;
    }

    /// <summary>
    /// Updates the solution package version and other mutable properties, apart from the identity.
    /// </summary>
    /// <param name="model">The new mutable properties.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <exception cref="ArgumentNullException">Fails if the provided model is null.</exception>
    /// <exception cref="SolutionResourceException">Fails if the solution could not be found.</exception>
    public Task UpdateSolutionAsync([NotNull] SolutionUpdateModel model, CancellationToken cancellationToken = default)
    {
        // No explicit null check is made here despite the NotNull annotation; the model is passed
        // to the command as given.
        ThrowIfReadOnlyContext(_context);

        return _serviceProvider.SendCommandAsync<SolutionUpdateCommand>(
            request: new SolutionUpdateCommand(Context, model),
            cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Creates a new project and generates a project not in the solution.
    /// </summary>
    /// <param name="model">The model with project creation details.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public async Task CreateProjectAsync(ProjectCreateModel model, CancellationToken cancellationToken = default)
    {
        ThrowIfReadOnlyContext(_context);

        // The model is dereferenced without a null check, so a null model throws
        // NullReferenceException after the read-only check.
        await _serviceProvider.SendCommandAsync<ProjectCreateCommand>(request: new ProjectCreateCommand(Context, model.ProjectKey, model.Name, model.Type) { SolutionName = model.SolutionName }, cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Imports a new project.
    /// </summary>
    /// <param name="newProjectKey">The new project key.</param>
    /// <param name="sourceImportSolutionKey">The source import solution key.</param>
    /// <param name="sourceImportProjectKey">The source import project key.</param>
    /// <param name="bindingsJson">The bindings from the sdk.</param>
    /// <param name="sourceImportSolutionName">The solution name.</param>
    /// <param name="newSolutionName">The new solution name.</param>
    /// <param name="newProjectName">The new project name.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public async Task ImportProjectAsync(
        Guid newProjectKey,
        Guid sourceImportSolutionKey,
        Guid sourceImportProjectKey,
        string bindingsJson,
        string sourceImportSolutionName,
        string newSolutionName,
        string newProjectName,
        CancellationToken cancellationToken)
    {
        ThrowIfReadOnlyContext(_context);

        // Bindings are parsed before the source solution context is created, so malformed JSON
        // aborts the import without opening the source solution.
        var bindings = GetBindingsMetadata(bindingsJson);

        // The source solution is opened read-only and addressed by its key as the solution name;
        // any attempt to mutate it through its own checks will fail.
        var sourceImportSolutionContext = await _serviceProvider.GetRequiredService<ISolutionContextFactory>().CreateAsync(
            path: sourceImportSolutionKey.ToString(),
            isReadOnly: true,
            cancellationToken: cancellationToken);

        await _serviceProvider.SendCommandAsync<ImportProjectCommand>(
            request: new ImportProjectCommand(Context, newProjectKey, sourceImportSolutionContext, sourceImportProjectKey, bindings,
                sourceImportSolutionName, newSolutionName, newProjectName),
            cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Edits the project.
    /// </summary>
    /// <param name="projectKey">The project key.</param>
    /// <param name="projectDetails">The project details to edit.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>Returns a task.</returns>
    /// <exception cref="ArgumentNullException">Fails with a <see cref="ArgumentNullException"/> if the <paramref name="projectDetails"/> argument is null.</exception>
    /// <exception cref="SolutionResourceException">Fails with a <see cref="SolutionResourceException"/> if the project is not found.</exception>
    public async Task EditProjectAsync(
        Guid projectKey,
        [NotNull] ProjectDetailsModel projectDetails,
        CancellationToken cancellationToken = default)
    {
        // The project details are forwarded without a local null check.
        ThrowIfReadOnlyContext(_context);

        await _serviceProvider.SendCommandAsync<ProjectEditCommand>(
            request: new(Context, projectKey, projectDetails),
            cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Deletes a project and its associated resources.
    /// </summary>
    /// <param name="projectKey">The project ID to delete.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <exception cref="SolutionResourceException">Fails with a <see cref="SolutionResourceException"/> if the project is not found.</exception>
    public async Task DeleteProjectAsync(Guid projectKey, CancellationToken cancellationToken = default)
    {
        ThrowIfReadOnlyContext(_context);

        await _serviceProvider.SendCommandAsync<ProjectResourcesDeleteCommand>(
                 request: new(Context, projectKey),
                 cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Deletes a solution and project references inside it if any.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    public async Task DeleteSolutionAsync(CancellationToken cancellationToken = default)
    {
        // Deletes the whole solution of this context; blocked on read-only contexts like other
        // edits.
        ThrowIfReadOnlyContext(_context);

        await _serviceProvider.SendCommandAsync<SolutionDeleteCommand>(
            request: new(Context),
            cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Gets all the entities belonging to a solution package.
    /// The function ignores any resources referenced by project.json files.
    /// For case of projects, the main json file is listed, but the entrypoint associated (ie - Main.xaml or main.py) is not.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>Returns the entities of the solution.</returns>
    /// <exception cref="SolutionResourceException">Thrown if the solution is not valid.</exception>
    public async Task<SolutionEntities> GetEntitiesAsync(CancellationToken cancellationToken = default)
    {
        var response = await _serviceProvider.SendRequestAsync<SolutionGetEntitiesRequest, SolutionEntities>(request: new(Context), cancellationToken: cancellationToken);
        return response;
    }

    /// <summary>
    /// Gets exportable items from the solution context.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>Returns the exportable items.</returns>
    /// <exception cref="SolutionResourceException">Thrown if the solution is not valid.</exception>
    public async Task<ExportableSolutionItems> GetExportableItemsAsync(CancellationToken cancellationToken = default)
    {
        var solutionItems = await _serviceProvider.SendRequestAsync<SolutionGetExportableItemsRequest, ExportableSolutionItems>(
            request: new(Context),
            cancellationToken: cancellationToken);

        return solutionItems;
    }

    /// <summary>
    /// Validates the resources in the solution.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>Returns the validated resources in the solution.</returns>
    /// <exception cref="SolutionResourceException">Thrown if the solution is not valid.</exception>
    public async Task<ValidatedSolutionResources> ValidateSolutionResourcesAsync(CancellationToken cancellationToken = default)
    {
        var response = await _serviceProvider.SendRequestAsync<ValidateSolutionResourcesRequest, ValidatedSolutionResources>(request: new(Context), cancellationToken: cancellationToken);
        return response;
    }

    /// <summary>
    /// Validates a resource definition.
    /// The validation is data type specific and only goes as far as to conclude whether
    /// the resource definition is valid or not - deserialization is possible to the data type.
    /// No conversion is attempted.
    /// </summary>
    /// <param name="resourceDefinition">The resource definition stream.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>Returns true or false if the resource definition is valid.</returns>
    /// <exception cref="ArgumentNullException">Fails with a <see cref="ArgumentNullException"/> if the <paramref name="resourceDefinition"/> argument is null or empty.</exception>
    public async Task<ValidateResourceDefinitionResponse> ValidateResourceDefinitionAsync(Stream resourceDefinition, CancellationToken cancellationToken = default)
    {
        // Needs no solution context, so it does not depend on the builder's solution at all.
        var response = await _serviceProvider.SendRequestAsync<ValidateResourceDefinitionRequest, ValidateResourceDefinitionResponse>(request: new(resourceDefinition), cancellationToken: cancellationToken);
        return response;
    }

    /// <summary>
    /// Retrieves a list of a project resources that have artifacts to be provisioned. Asset bundles are not included in the list.
    /// The project can be found in the current solution or in a solution inside a solution.
    /// </summary>
    /// <param name="projectKey">The project key.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <exception cref="SolutionResourceException">Thrown if the solution is not valid.</exception>
    public async Task<SolutionEntities> GetArtefactResourcesForProjectAsync(Guid projectKey, CancellationToken cancellationToken = default)
    {
        var response = await _serviceProvider.SendRequestAsync<GetArtefactResourcesForProjectRequest, SolutionEntities>(
            request: new(Context, projectKey),
            cancellationToken: cancellationToken);
        return response;
    }

    /// <summary>
    /// Gets the resource key associated with the project key.
    /// It tracks resources artifacts and the projects they are associated with.
    /// </summary>
    /// <param name="projectKey">The project key.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    public async Task<ProjectResourceKey> GetResourceKeyForProjectAsync(Guid projectKey, CancellationToken cancellationToken = default)
    {
        return await _serviceProvider
            .SendRequestAsync<GetResourceKeyForProjectRequest, ProjectResourceKey>(
                request: new GetResourceKeyForProjectRequest(Context, projectKey),
                cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Gets all entities filtered by folder key.
    /// </summary>
    /// <param name="folderKey">The folder key.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>Returns the entities.</returns>
    public async Task<DeploymentEntities> GetDeploymentEntitiesAsync(Guid? folderKey = null, CancellationToken cancellationToken = default)
    {
        var response = await _serviceProvider.SendRequestAsync<DeploymentEntitiesSearchRequest, DeploymentEntities>(
            request: new(Context, folderKey),
            cancellationToken: cancellationToken);

        return response;
    }

    /// <summary>
    /// Gets the deployment resources based on kind, type and search term.
    /// </summary>
    /// <param name="kind">The resource kind.</param>
    /// <param name="type">The resource type.</param>
    /// <param name="searchTerm">The resource search term.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    public async Task<DeploymentResourcesResponse> GetDeploymentResourceAsync(string kind, string type, string searchTerm, CancellationToken cancellationToken)
    {
        var response = await _serviceProvider.SendRequestAsync<DeploymentResourcesSearchRequest, DeploymentResourcesResponse>(
            request: new(Context, kind, type, searchTerm),
            cancellationToken: cancellationToken);

        return response;
    }

    /// <summary>
    /// Gets resource stats.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    public async Task<IList<ResourceStats>> GetResourceStatsAsync(CancellationToken cancellationToken = default)
    {
        return await _serviceProvider.SendRequestAsync<ResourceStatsRequest, List<ResourceStats>>(
            request: new ResourceStatsRequest(Context),
            cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Gets resources overwrite options.
    /// </summary>
    /// <param name="bindingsJson">The bindings for the solution.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>The overwrites grouped by resource kind.</returns>
    public async Task<Dictionary<string, Dictionary<string, string>>> GetBindingOverwritesAsync(string bindingsJson, CancellationToken cancellationToken = default)
    {
        // Parsing happens before the request is built, so invalid bindings JSON never reaches the
        // overwrites handler.
        var bindings = GetBindingsMetadata(bindingsJson);

        var request = new BindingOverwritesRequest(Context, bindings);
        return await _serviceProvider.SendRequestAsync<BindingOverwritesRequest, Dictionary<string, Dictionary<string, string>>>(request, cancellationToken);
    }

    /// <summary>
    /// Validates all original bindings for their matches in overwrites.
    /// </summary>
    /// <param name="bindingsJson">The bindings json.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    public async Task ValidateBindingsAsync(string bindingsJson, CancellationToken cancellationToken = default)
    {
        // Same parse step as the other bindings methods; a deserialization failure surfaces as a
        // ValidationException before validation of overwrites runs.
        var bindingsMetadata = GetBindingsMetadata(bindingsJson);

        await _serviceProvider.SendCommandAsync<BindingOverwritesValidationCommand>(
            new BindingOverwritesValidationCommand(Context, bindingsMetadata),
            cancellationToken);
    }

    /// <summary>
    /// Debugs a project and installs required dependencies.
    /// </summary>
    /// <param name="installationFolderKey">The installation folder key.</param>
    /// <param name="solutionRootFolderName">The path to the solution root folder.</param>
    /// <param name="packageVersionKey">The package version key.</param>
    /// <param name="debugSessionId">The debug session id.</param>
    /// <param name="forceProvisioning">Ignore binding mismatches, and create new bindings</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>The result of the debug operation.</returns>
    public async Task<ProjectDebugResult> DebugProjectAsync(Guid installationFolderKey, string solutionRootFolderName, string debugSessionId, Guid? packageVersionKey, bool forceProvisioning, CancellationToken cancellationToken)
    {
        // Debugging does not check for a read-only context; the optional package version and
        // provisioning flag are set as initializers.
        return await _serviceProvider.SendCommandAsync<ProjectDebugCommand, ProjectDebugResult>(
            new ProjectDebugCommand(Context, installationFolderKey, solutionRootFolderName, debugSessionId)
            {
                PackageVersionKey = packageVersionKey,
                ForceProvisioning = forceProvisioning
            },
            cancellationToken);
    }

    /// <summary>
    /// Applies test configuration to project.json files.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    public async Task ApplyTestConfigurationAsync(CancellationToken cancellationToken)
    {
        // Applies changes to project files without a read-only check on this context.
        await _serviceProvider.SendCommandAsync<ApplyTestConfigurationCommand>(new ApplyTestConfigurationCommand(Context), cancellationToken);
    }

    /// <summary>
    /// Gets the debug reference for the specified resource.
    /// </summary>
    /// <param name="resourceKey">The resource key.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The debug reference for the specified resource.</returns>
    public async Task<Overwrite> GetResourceDebugReferenceAsync(string resourceKey, CancellationToken cancellationToken)
    {
        return await _serviceProvider.SendRequestAsync<GetResourceDebugReferenceCommand, Overwrite>(
            new GetResourceDebugReferenceCommand(Context, resourceKey), cancellationToken);
    }

    /// <summary>
    /// Gets all the resource overwrites in a solution. Only gets the overwrite data, not the overwrite references.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>The resources overwrites.</returns>
    public async Task<SolutionOverwritesDto> GetResourceOverwritesAsync(CancellationToken cancellationToken = default)
    {
        return await _serviceProvider.SendRequestAsync<SolutionOverwritesRequest, SolutionOverwritesDto>(new SolutionOverwritesRequest(Context), cancellationToken);
    }

    /// <summary>
    /// Edit overwrites.
    /// </summary>
    /// <param name="overwritesModel">The collection of overwrites to edit.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    public async Task EditOverwritesAsync(EditOverwritesModel overwritesModel, CancellationToken cancellationToken = default)
    {
        ThrowIfReadOnlyContext(_context);
        // The model is dereferenced for its resources, so a null model throws after the read-only
        // check.
        await _serviceProvider.SendCommandAsync<EditOverwritesCommand>(new EditOverwritesCommand(Context, overwritesModel.Resources), cancellationToken);
    }

    /// <summary>
    /// Edits a single overwrite.
    /// </summary>
    /// <param name="overwriteModel">The overwrite model.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>The edited overwrite.</returns>
    public async Task<ResourceOverwriteData> EditOverwriteAsync(ResourceOverwriteModel overwriteModel, CancellationToken cancellationToken = default)
    {
        ThrowIfReadOnlyContext(_context);
        // Returns the overwrite data produced by the command after the edit.
        return await _serviceProvider.SendCommandAsync<EditOverwriteCommand, ResourceOverwriteData>(new EditOverwriteCommand(Context, overwriteModel), cancellationToken);
    }

    /// <summary>
    /// Reconciles projects' list: creates new one, deletes orphan ones, syncs changed ones.
    /// </summary>
    /// <param name="solutionProjects">The solution with projects to reconcile.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    public async Task ReconcileProjectsAsync(SolutionProjectsModel solutionProjects, CancellationToken cancellationToken)
    {
        ThrowIfReadOnlyContext(_context);

        // The solution name is copied from the model as well as the whole model, so a null model
        // throws NullReferenceException here.
        await _serviceProvider.SendCommandAsync<ReconcileProjectsCommand>(new ReconcileProjectsCommand(_context)
        {
            SolutionProjects = solutionProjects,
            SolutionName = solutionProjects.SolutionName
        },
        cancellationToken);
    }

    /// <summary>
    /// Validates import.
    /// </summary>
    /// <param name="exportableItems">The exportable items.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    public Task<ValidateImportResult> ValidateImportAsync(ExportableSolutionItems exportableItems, CancellationToken cancellationToken = default)
    {
        // Always reports a valid import without inspecting the items or using the cancellation
        // token.
        return Task.FromResult(new ValidateImportResult
        {
            IsValid = true
        });
    }

    /// <summary>
    /// Imports resources to solution.
    /// </summary>
    /// <param name="exportableItems">The exportable items.</param>
    /// <param name="importSolutionKey">The importing solution key.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    public async Task ImportResourcesToSolutionAsync(ExportableSolutionItems exportableItems, Guid? importSolutionKey, CancellationToken cancellationToken = default)
    {
        // The read-only check comes before a source context is created, so a read-only target
        // never opens the import source.
        ThrowIfReadOnlyContext(_context);
        ISolutionContext importSolutionContext = null;
        // Without an import key no source context is opened and the command receives null, so the
        // handler has to cope with a missing source solution.
        if (importSolutionKey is not null)
        {
            // The importing solution is opened read-only, keyed by its Guid rendered as a string,
            // so only the target context can be changed.
            importSolutionContext = await _serviceProvider.GetRequiredService<ISolutionContextFactory>().CreateAsync(
                path: importSolutionKey.ToString(),
                isReadOnly: true,
                cancellationToken: cancellationToken);
        }

        await _serviceProvider.SendCommandAsync<ImportResourcesToSolutionCommand>(new ImportResourcesToSolutionCommand(
            Context,
            importSolutionContext,
            exportableItems),
            cancellationToken);
    }

    /// <summary>
    /// Every mutating operation calls this before dispatching, so a read-only context fails fast
    /// with InvalidOperationException and nothing is sent to a handler or queued for saving on
    /// dispose.
    /// </summary>
    private static void ThrowIfReadOnlyContext(ISolutionContext context)
    {
        if (context.IsReadOnly)
        {
            throw new InvalidOperationException("The solution context is read-only.");
        }
    }

    /// <summary>
    /// Deploy a package.
    /// </summary>
    /// <param name="packageVersionKey">The package version key.</param>
    /// <param name="installationFolderKey">The folder key to deploy to.</param>
    /// <param name="folderFQN">The folder name to deploy to (if the folder key is not provided).</param>
    /// <param name="authenticationInfo">The default user id and password to use if no overwrites found in the package.</param>
    /// <param name="cancellationToken">The cancellation token to use.</param>
    /// <returns>The deployment details.</returns>
    public async Task<DeploymentResultDto> DeploymentDeployAsync(
        Guid packageVersionKey,
        Guid? installationFolderKey,
        string? folderFQN,
        AuthenticationInfo? authenticationInfo,
        CancellationToken cancellationToken = default)
    {
        // Deployment passes this builder's context but performs no read-only check.
        return await _serviceProvider.SendCommandAsync<DeploymentDeployCommand, DeploymentResultDto>(
            new DeploymentDeployCommand
            {
                PackageVersionKey = packageVersionKey,
                InstallationFolderKey = installationFolderKey,
                FolderFQN = folderFQN,
                Context = _context,
                AuthenticationInfo = authenticationInfo
            },
            cancellationToken);
    }

    /// <summary>
    /// Shared parse step for every method that takes bindings JSON; a payload that cannot be
    /// deserialized becomes a validation failure with code 1006 instead of a serializer exception.
    /// </summary>
    private BindingsMetadata GetBindingsMetadata(string bindingsJson)
    {
        // The out value is used only when deserialization reports success, so the returned
        // metadata is never the failed result.
        if (!_lazyBindingsSerializer.Value.TryDeserialize(bindingsJson, out BindingsMetadata? bindings))
        {
            List<ValidationFailure> validationFailures =
            [
                Failure("Bindings", errorCode: "1006", LocalizableMessage.CreateString(nameof(Resource.FailedDeserializeBindingsFile)))
            ];
            // Raised as a ValidationException carrying a single localized failure on the Bindings
            // property, so callers can handle it like other validation errors.
            throw new ValidationException(validationFailures);
        }

        return bindings;
    }
}
