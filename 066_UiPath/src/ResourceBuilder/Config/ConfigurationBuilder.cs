/*
 * Collects service registrations for the resource builder into a dependency-injection container.
 * Hosts receive this builder and queue callbacks with RegisterOnCompleteCallback, and code in the
 * same assembly later calls Complete to apply them. Complete first runs every queued callback in
 * order, then adds default serializers, readers, services, client factories and the command and
 * request handlers. Most defaults go through TryAdd, which skips a service type that is already
 * present, so a type that a callback registered earlier takes the place of the matching default.
 * Setting Enabled to false before Complete leaves the collection untouched.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.Clients.FirstPartyService;
using UiPath.ResourceBuilder.Clients.OrchestratorClient;
using UiPath.ResourceBuilder.Clients.ResourceCatalog;
using UiPath.ResourceBuilder.Commands;
using UiPath.ResourceBuilder.Config.Projects;
using UiPath.ResourceBuilder.Handlers.Bindings;
using UiPath.ResourceBuilder.Handlers.Deployments;
using UiPath.ResourceBuilder.Handlers.Files;
using UiPath.ResourceBuilder.Handlers.Overwrites;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Handlers.Projects;
using UiPath.ResourceBuilder.Handlers.Resources;
using UiPath.ResourceBuilder.Handlers.Solutions;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Helpers;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Serialization;
using UiPath.ResourceBuilder.Services;
using UiPath.ResourceBuilder.Services.Bindings;
using UiPath.ResourceBuilder.Services.ImportResources;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Abstractions.Mediator;
using Overwrite = UiPath.ResourceBuilder.Handlers.Overwrites.Models.Overwrite;

namespace UiPath.ResourceBuilder.Config;

/// <summary>
/// The builder keeps no registrations of its own. It writes straight into the IServiceCollection
/// passed in, so other code that registers into the same collection also changes what the TryAdd
/// calls below find.
/// </summary>
public class ConfigurationBuilder : IConfigurationBuilder
{
    /// <summary>
    /// Queued host callbacks, kept in the order they were registered. Nothing removes them, and
    /// they run only inside Complete.
    /// </summary>
    private readonly List<Action<IConfigurationBuilder>> _callbacks = [];

    /// <summary>
    /// Both arguments are stored as given and neither is checked for null here, so a null
    /// collection would fail only at the first registration in Complete.
    /// </summary>
    public ConfigurationBuilder(IServiceCollection services, IConfiguration configuration)
    {
        Services = services;
        Configuration = configuration;
    }

    public IServiceCollection Services { get; }

    public IConfiguration Configuration { get; }

    /// <summary>
    /// Read only at the start of Complete, so changing it after Complete has run has no effect on
    /// what was already registered.
    /// </summary>
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// A shared bag that callbacks can reach through the builder they receive. This class itself
    /// never reads or writes its entries.
    /// </summary>
    public Dictionary<string, object> Properties { get; } = [];

    /// <summary>
    /// A callback added after Complete has run is not invoked unless Complete is called again. Null
    /// is not rejected here, so a null entry would throw when Complete invokes it.
    /// </summary>
    public void RegisterOnCompleteCallback(Action<IConfigurationBuilder> callback)
    {
        _callbacks.Add(callback);
    }

    /// <summary>
    /// Calling Complete a second time reruns every callback. The TryAdd registrations then add
    /// nothing new, because their service types already exist.
    /// </summary>
    internal void Complete()
    {
        // Returning here skips the callbacks as well as the defaults, so a disabled builder
        // contributes nothing to the container.
        if (!Enabled)
        {
            return;
        }

        // Callbacks must run before the defaults. TryAdd registers only when the service type is
        // absent, so a host implementation added here wins over, for example, the
        // DefaultArtefactResourceSpecEnhancer below. If the order were reversed, a callback using
        // TryAdd would find the default already present and its own registration would be skipped.
        _callbacks.ForEach(callback => callback(this));

        Services.TryAddSingleton<TenantRequests>();

        // The factory is built on first resolution and shared for the container's lifetime, always
        // with AppJsonSerializerOptions.Default.
        Services.TryAddSingleton<IJsonSerializerFactory>(sp =>
        {
            return new JsonSerializerFactory(AppJsonSerializerOptions.Default);
        });
        // Both dependencies are resolved from the provider at first use, and the proxy then holds
        // the singleton factory registered just above.
        Services.TryAddSingleton<ISerializerProxy>(sp =>
        {
            var logger = sp.GetRequiredService<ILogger<JsonSerializerProxy>>();
            var jsonFactory = sp.GetRequiredService<IJsonSerializerFactory>();
            return new JsonSerializerProxy(logger, jsonFactory);
        });

        Services.TryAddSingleton<IEmbeddedFileReader, EmbeddedFileReader>();
        // A singleton reader beneath a scoped configuration service, so reading is shared while
        // each scope gets its own ProjectConfigurationService.
        Services.TryAddSingleton<IProjectConfigurationReader, EmbeddedProjectConfigurationReader>();
        Services.TryAddScoped<IProjectConfigurationService, ProjectConfigurationService>();
        Services.TryAddScoped<IProjectResourcesDescriptorFactory, ProjectResourcesDescriptorFactory>();
        Services.TryAddScoped<IResourceBuilderAccessProvider, ResourceBuilderAccessProvider>();
        // The default enhancer is used only when no callback registered
        // IArtifactResourceSpecEnhancer first.
        Services.TryAddScoped<IArtifactResourceSpecEnhancer, DefaultArtefactResourceSpecEnhancer>();
        // The TryAdd on the next line registers MetadataReader only if this extension has not
        // already added IMetadataReader.
        Services.AddMetadataReader();
        Services.TryAddScoped<IMetadataReader, MetadataReader>();
        Services.TryAddScoped<IResourceService, ResourceService>();
        // Hosts without logging get a factory that discards every log entry. Because this is a
        // TryAdd, a logging setup added by a callback keeps its own factory.
        Services.TryAddSingleton<ILoggerFactory>(NullLoggerFactory.Instance);

        // The scoped definition factory is shared within one scope, while the two transient
        // factories give every resolution a new instance.
        Services.TryAddScoped<ISolutionDefinitionFactory, LegacySolutionDefinitionFactory>();
        Services.TryAddTransient<ISolutionContextFactory, SolutionContextFactory>();
        Services.TryAddTransient<ISolutionBuilderFactory, SolutionBuilderFactory>();

        Services.TryAddTransient<IResourceOverwritesService, ResourceOverwritesService>();

        Services.TryAddScoped<IImportResourcesService, ImportResourcesService>();
        Services.TryAddTransient<IImportResourceHelper, ImportResourceHelper>();

        // Scoped, so each scope gets its own StreamSerializer built over the shared singleton
        // IJsonSerializerFactory.
        Services.TryAddScoped<IStreamSerializer>(sp =>
        {
            var jsonSerializerFactory = sp.GetRequiredService<IJsonSerializerFactory>();
            return new StreamSerializer(jsonSerializerFactory, true);
        });

        Services.TryAddScoped<IBindingsMetadataSerializer, BindingsMetadataSerializer>();

        Services.TryAddScoped<IAgnosticObjectSerializer, DefaultAgnosticObjectSerializer>();
        Services.TryAddScoped<IFileService, FileService>();

        // The container does not care about registration order between different service types.
        // Order matters only when two registrations name the same service type, where the first
        // TryAdd wins.
        AddCommandHandlers();
        AddRequestHandlers();

        Services.AddTranslationsReader();
        Services.TryAddScoped<IOrchestratorClientFactory, OrchestratorClientFactory>();
        Services.TryAddScoped<IResourceCatalogClientFactory, ResourceCatalogClientFactory>();
        Services.TryAddScoped<IResourceCatalogClientProxy, ResourceCatalogClientProxy>();
        Services.TryAddScoped<IAutomationSolutionsClientProxy, AutomationSolutionsClientProxy>();
        // A singleton, unlike the scoped proxies around it, so one factory instance serves every
        // scope.
        Services.TryAddSingleton<IAutomationSolutionsClientFactory, AutomationSolutionsClientFactory>();
        Services.TryAddScoped<IFirstPartyServiceClientProxy, FirstPartyServiceClientProxy>();
        // Without a host's own provider, requests carry no IP range bypass secret.
        Services.TryAddSingleton<IIpRangeBypassSecretProvider, NullIpRangeBypassSecretProvider>();

        // Not a TryAdd call. It adds IHttpClientFactory and its supporting services each time an
        // enabled Complete runs.
        Services.AddHttpClient();
    }

    /// <summary>
    /// Each registration maps one closed ICommandHandler type to a handler. TryAdd keys on the full
    /// closed type, so a host handler registered for one command replaces only that command's
    /// default. Commands that return nothing use the single-argument interface.
    /// </summary>
    private void AddCommandHandlers()
    {
        // bindings
        Services.TryAddTransient<ICommandHandler<
            BindingOverwritesValidationCommand>,
            BindingOverwritesHandler>();
        // overwrites
        Services.TryAddTransient<ICommandHandler<
            EditOverwriteCommand,
            ResourceOverwriteData>,
            EditOverwriteCommandHandler>();

        // The plural edit has its own handler and returns nothing, unlike the single edit above,
        // which yields ResourceOverwriteData.
        Services.TryAddTransient<ICommandHandler<
            EditOverwritesCommand>,
            EditOverwritesCommandHandler>();

        // projects
        Services.TryAddTransient<ICommandHandler<
            ApplyTestConfigurationCommand>,
            ApplyTestConfigurationCommandHandler>();

        // project import

        Services.TryAddTransient<ICommandHandler<
            ImportProjectCommand>,
            ImportProjectCommandHandler>();

        // project create/edit

        Services.TryAddTransient<ICommandHandler<
            ProjectCreateCommand>,
            ProjectCreateCommandHandler>();

        // Create and edit are separate closed types, so either default can be replaced without
        // touching the other.
        Services.TryAddTransient<ICommandHandler<
            ProjectEditCommand>,
            ProjectEditCommandHandler>();

        //Solution

        Services.TryAddTransient<ICommandHandler<
            ProjectResourcesDeleteCommand>,
            ProjectResourcesDeleteCommandHandler>();

        // Its own handler, separate from the solution delete registered further down.
        Services.TryAddTransient<ICommandHandler<
            SolutionUpdateCommand>,
            SolutionUpdateCommandHandler>();

        // resources
        Services.TryAddTransient<ICommandHandler<
            AddResourceDefinitionsCommand>,
            AddResourceDefinitionsCommandHandler>();

        // Returns the SolutionResource, whereas AddOrUpdateResourceToSolutionCommand below returns
        // its own response type.
        Services.TryAddTransient<ICommandHandler<
            AddResourceToSolutionCommand,
            SolutionResource>,
            AddResourceToSolutionCommandHandler>();

        Services.TryAddTransient<ICommandHandler<
            DeleteSolutionResourceCommand>,
            DeleteSolutionResourceCommandHandler>();

        // DeleteSolutionResourceCommandHandler also serves DeleteProjectResourceCommand, so that
        // one class implements both closed interfaces and a change to it affects both commands.
        Services.TryAddTransient<ICommandHandler<
            DeleteProjectResourceCommand>,
            DeleteSolutionResourceCommandHandler>();

        Services.TryAddTransient<ICommandHandler<
            SaveReferenceResourceFilesCommand>,
            SaveReferenceResourceFilesCommandHandler>();

        Services.TryAddTransient<ICommandHandler<
            UpdateResourceCommand>,
            UpdateResourceCommandHandler>();

        Services.TryAddTransient<ICommandHandler<
            SolutionDeleteCommand>,
            SolutionDeleteCommandHandler>();

        Services.TryAddTransient<ICommandHandler<
            DownloadResourceFileCommand,
            DownloadFileResult>,
            DownloadResourceFileCommandHandler>();

        // Both this handler and the file download below return a Stream.
        Services.TryAddTransient<ICommandHandler<
            FileArtefactRestoreCommand,
            Stream>,
            FileArtefactRestoreCommandHandler>();

        Services.TryAddTransient<ICommandHandler<
            FileDownloadCommand,
            Stream>,
            FileDownloadCommandHandler>();

        // Returns a ProjectDebugResult.
        Services.TryAddTransient<ICommandHandler<
            ProjectDebugCommand,
            ProjectDebugResult>,
            ProjectDebugCommandHandler>();

        // Returns a DeploymentResultDto.
        Services.TryAddTransient<ICommandHandler<
            DeploymentDeployCommand,
            DeploymentResultDto>,
            DeploymentDeployCommandHandler>();

        Services.TryAddTransient<ICommandHandler<
            AddOrUpdateResourceToSolutionCommand,
            AddOrUpdateResourceToSolutionResponse>,
            AddOrUpdateResourceToSolutionCommandHandler>();

        Services.TryAddTransient<ICommandHandler<
            CreateVirtualResourceCommand,
            SolutionResource>,
            CreateVirtualResourceCommandHandler>();

        // The result is a sequence of ResourceDefinition, not a single resource.
        Services.TryAddTransient<ICommandHandler<
            GenerateArtefactResourcesCommand,
            IEnumerable<ResourceDefinition>>,
            GenerateArtefactResourcesCommandHandler>();

        Services.TryAddTransient<ICommandHandler<
            UpdateResourceConfigurationCommand,
            ResourceConfiguration>,
            UpdateResourceConfigurationCommandHandler>();

        // Shares the ResourceConfiguration result type with the update command above, but each
        // command has its own handler.
        Services.TryAddTransient<ICommandHandler<
            SyncResourceConfigurationBasedOnOverwriteCommand,
            ResourceConfiguration>,
            SyncResourceConfigurationBasedOnOverwriteCommandHandler>();

        // The result is a nullable Guid, so callers must handle a null value.
        Services.TryAddTransient<ICommandHandler<
            UpsertResourceSecretCommand,
            Guid?>,
            UpsertResourceSecretCommandHandler>();

        // Registered as transient like every other handler here, so each resolution creates a new
        // instance.
        Services.TryAddTransient<ICommandHandler<
            ReconcileProjectsCommand>,
            ReconcileProjectsCommandHandler>();

        Services.TryAddTransient<ICommandHandler<
            ImportResourcesToSolutionCommand>,
            ImportResourcesToSolutionCommandHandler>();

    }

    /// <summary>
    /// Request handlers return data through IRequestHandler. BindingOverwritesHandler appears here
    /// and in AddCommandHandlers, and as transient registrations the two resolve to separate
    /// instances.
    /// </summary>
    private void AddRequestHandlers()
    {
        // bindings

        Services.TryAddTransient<IRequestHandler<
            BindingOverwritesRequest,
            Dictionary<string, Dictionary<string, string>>>,
            BindingOverwritesHandler>();

        // Its own mapping handler, distinct from BindingOverwritesHandler above.
        Services.TryAddTransient<IRequestHandler<
            BindingOverwritesMappingRequest,
            BindingOverwritesMappingResult>,
            BindingOverwritesMappingRequestHandler>();

        // overwrites

        Services.TryAddTransient<IRequestHandler<
            SolutionOverwritesRequest,
            SolutionOverwritesDto>,
            SolutionOverwritesRequestHandler>();

        // Returns DeploymentEntities.
        Services.TryAddTransient<IRequestHandler<
            DeploymentEntitiesSearchRequest,
            DeploymentEntities>,
            DeploymentEntitiesSearchRequestHandler>();

        Services.TryAddTransient<IRequestHandler<
            DeploymentResourcesSearchRequest,
            DeploymentResourcesResponse>,
            DeploymentResourcesSearchRequestHandler>();

        // Returns SolutionEntities, the same result type as SolutionGetEntitiesRequest below.
        Services.TryAddTransient<IRequestHandler<
            GetArtefactResourcesForProjectRequest,
            SolutionEntities>,
            GetArtefactResourcesForProjectRequestHandler>();

        Services.TryAddTransient<IRequestHandler<
            GetMappedResourceConfigurationRequest,
            ResourceConfiguration>,
            GetMappedResourceConfigurationRequestHandler>();

        // The request type is named as a command, and Overwrite resolves through the using alias
        // to the class in Handlers.Overwrites.Models.
        Services.TryAddTransient<IRequestHandler<
            GetResourceDebugReferenceCommand,
        Overwrite>,
            GetResourceDebugReferenceRequestHandler>();

        Services.TryAddTransient<IRequestHandler<
            GetResourceKeyForProjectRequest,
            ProjectResourceKey>,
            GetResourceKeyForProjectRequestHandler>();

        // Several requests in this method share ResourceConfiguration as their result, but each
        // request has its own handler.
        Services.TryAddTransient<IRequestHandler<
            ResourceConfigurationRequest,
            ResourceConfiguration>,
            ResourceConfigurationRequestHandler>();

        Services.TryAddTransient<IRequestHandler<
            ResourceDefinitionRequest,
            SolutionResource>,
            ResourceDefinitionRequestHandler>();

        Services.TryAddTransient<IRequestHandler<
            ResourcesSearchRequest,
            ResourceSearchResult>,
            ResourcesSearchRequestHandler>();

        // The result is a list of ResourceStats.
        Services.TryAddTransient<IRequestHandler<
            ResourceStatsRequest,
            List<ResourceStats>>,
            ResourceStatsHandler>();

        // Another request returning ResourceConfiguration, with its own handler.
        Services.TryAddTransient<IRequestHandler<
            RetrieveConfigurationRequest,
            ResourceConfiguration>,
            RetrieveConfigurationRequestHandler>();

        //Resources

        Services.TryAddTransient<IRequestHandler<
            SettingsRequest,
            Dictionary<string, object>>,
            SettingsRequestHandler>();

        // solutions

        Services.TryAddTransient<IRequestHandler<
            SolutionGetEntitiesRequest,
            SolutionEntities>,
            SolutionGetEntitiesHandler>();

        // Returns ExportableSolutionItems, as does the bindings-based request below.
        Services.TryAddTransient<IRequestHandler<
            SolutionGetExportableItemsRequest,
            ExportableSolutionItems>,
            SolutionGetExportableItemsRequestHandler>();

        Services.TryAddTransient<IRequestHandler<
            GetExportableItemsBasedOnBindingsRequest,
            ExportableSolutionItems>,
            GetExportableItemsBasedOnBindingsRequestHandler>();

        // The result is a sequence of PublishLocationDto.
        Services.TryAddTransient<IRequestHandler<
            SolutionPublishLocationRequest,
            IEnumerable<PublishLocationDto>>,
            SolutionPublishLocationRequestHandler>();

        // Returns a ValidateSolutionDefinitionResponse.
        Services.TryAddTransient<IRequestHandler<
            ValidateSolutionDefinitionRequest,
            ValidateSolutionDefinitionResponse>,
            ValidateSolutionDefinitionRequestHandler>();

        // Returns ValidatedSolutionResources, unlike the Response types of the other two
        // validation requests.
        Services.TryAddTransient<IRequestHandler<
            ValidateSolutionResourcesRequest,
            ValidatedSolutionResources>,
            ValidateSolutionResourcesRequestHandler>();

        // The last default. A host that needs its own validator must register it in a callback,
        // because this TryAdd runs after the callbacks.
        Services.TryAddTransient<IRequestHandler<
            ValidateResourceDefinitionRequest,
            ValidateResourceDefinitionResponse>,
            ValidateResourceDefinitionRequestHandler>();
    }
}
