/*
 * Syncs a resource's configuration with its debug overwrite and returns the resource's spec with
 * secret properties masked. It loads the solution, finds the resource and masks its spec before
 * doing anything else, so every return path has a spec to send back. If no overwrite exists, the
 * current spec is returned under the requested key. Otherwise a resource reference is built from
 * the overwrite's key and folder, keeping the existing kind and type, and added or updated. The
 * solution is then saved, and the resource is looked up again under the key the result reports.
 * Failures inside the try only log a warning and fall back to the unsynced spec; failures before
 * it propagate.
 */
using Microsoft.Extensions.Logging;
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Helpers;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Serialization;
using UiPath.ResourceBuilder.Services.Metadata;

namespace UiPath.ResourceBuilder.Handlers.Resources
{
    /// <summary>
    /// Handler for <see cref="SyncResourceConfigurationBasedOnOverwriteCommand"/>.
    /// </summary>
    /// <param name="agnosticSerializer">The agnostic serializer.</param>
    /// <param name="serviceProvider">The service provider.</param>
    /// <param name="metadataReader">Metadata reader service</param>
    /// <param name="logger">Logger service</param>
    public class SyncResourceConfigurationBasedOnOverwriteCommandHandler(IAgnosticObjectSerializer agnosticSerializer, IServiceProvider serviceProvider, IMetadataReader metadataReader, ILogger<SyncResourceConfigurationBasedOnOverwriteCommandHandler> logger)
        : ICommandHandler<SyncResourceConfigurationBasedOnOverwriteCommand, ResourceConfiguration>
    {
        private readonly IAgnosticObjectSerializer _agnosticSerializer = agnosticSerializer;
        private readonly IServiceProvider _serviceProvider = serviceProvider;
        private readonly IMetadataReader _metadataReader = metadataReader;
        private readonly ILogger<SyncResourceConfigurationBasedOnOverwriteCommandHandler> _logger = logger;

        /// <inheritdoc/>
        public async Task<ResourceConfiguration> HandleAsync(SyncResourceConfigurationBasedOnOverwriteCommand command, CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("Syncs configuration for resource {resourceKey} from solution {solution} based on overwrite", command.ResourceKey, command.Context);
            var solutionDefinition = await command.Context.LoadAsync(cancellationToken);
            var resource = solutionDefinition.GetResource(command.ResourceKey);
            // The property metadata is read once for the original resource and reused when the
            // synced resource's spec is masked later.
            var propertiesMetadata = await _metadataReader.GetPropertyMetadataAsDictionaryAsync(resource.ToResourceIdentifier(), cancellationToken);
            // Computed before the try so that the null-overwrite branch and the catch branch can
            // both return it unchanged.
            var maskedSpec = ResourceConfigurationSpecHelper.GetMaskedSecretSpecProperties(propertiesMetadata, resource.Spec);

            try
            {
                var resourceOverwrite = await _serviceProvider.SendRequestAsync<GetResourceDebugReferenceCommand, Overwrites.Models.Overwrite?>(new GetResourceDebugReferenceCommand(command.Context, command.ResourceKey), cancellationToken);
                if (resourceOverwrite == null)
                {
                    // Without an overwrite nothing is changed or saved, and the caller gets the
                    // current masked spec under its own key.
                    return new ResourceConfiguration(command.ResourceKey)
                    {
                        Spec = _agnosticSerializer.MakeAgnostic<Dictionary<string, object?>>(maskedSpec!)
                    };
                }

                // Key and folder come from the overwrite, while kind and type come from the
                // existing resource. A null folder fully qualified name becomes an empty string.
                var result = await _serviceProvider.SendCommandAsync<AddOrUpdateResourceToSolutionCommand, AddOrUpdateResourceToSolutionResponse>(
                   new AddOrUpdateResourceToSolutionCommand(
                       command.Context,
                       new ResourceReferenceModel
                       {
                           Key = resourceOverwrite.ResourceKey,
                           Kind = resource.Kind,
                           Type = resource.Type,
                           Folder = new FolderInfo(resourceOverwrite.FolderFullyQualifiedName ?? string.Empty, resourceOverwrite.FolderKey) { Path = resourceOverwrite.FolderPath }
                       },
                       true), cancellationToken);

                _logger.LogInformation("Configuration for resource {resourceKey} from solution {solution} was synced based on overwrite {overwriteResourceKey} configuration",
                    command.ResourceKey, command.Context, resourceOverwrite.ResourceKey);

                // Persists the changes made by the add-or-update command. The re-lookup below
                // reads from the same definition instance loaded at the start.
                await command.Context.SaveChangesAsync(cancellationToken);
                // The result's key is used because it can differ from the requested key, for
                // example when the overwrite points at another resource.
                resource = solutionDefinition.GetResource(result.Resource!.Key);
                maskedSpec = ResourceConfigurationSpecHelper.GetMaskedSecretSpecProperties(propertiesMetadata, resource.Spec);
                // The returned configuration is keyed by the synced resource, not by the key in
                // the command.
                return new ResourceConfiguration(result.Resource!.Key)
                {
                    Spec = _agnosticSerializer.MakeAgnostic<Dictionary<string, object?>>(maskedSpec!)
                };
            }
            catch (Exception exception)
            {
                // Only the exception message is logged, not the exception object, and the error is
                // not rethrown.
                _logger.LogWarning("Failed to sync configuration for resource {resourceKey} from solution {solution} based on overwrite. Exception message: {message}", command.ResourceKey, command.Context, exception.Message);

                // Returns the spec masked before the sync attempt, under the requested key.
                return new ResourceConfiguration(command.ResourceKey)
                {
                    Spec = _agnosticSerializer.MakeAgnostic<Dictionary<string, object?>>(maskedSpec!)
                };
            }
        }
    }
}
