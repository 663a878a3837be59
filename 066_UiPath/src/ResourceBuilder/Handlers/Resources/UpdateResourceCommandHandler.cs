/*
 * Validates a resource update and changes the resource's type in the solution. A null update model
 * and a kind not listed in the metadata are both rejected with a ValidationException before
 * anything is loaded. The type is normalized with ToLowerFirstChar and assigned to the resource.
 * If the resource's metadata has a property named "type" in any casing, the same value is also
 * written into its spec. Changes are persisted only by the final SaveChangesAsync. A null type
 * passes through, so it sets both values to null.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Models.Helpers;
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.ResourceBuilder.Localization;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Handlers.Resources
{
    /// <summary>
    /// Command handler for <see cref="UpdateResourceCommand"/>.
    /// </summary>
    /// <param name="metadataReader">The metadata reader.</param>
    /// <param name="logger">The logger.</param>
    public class UpdateResourceCommandHandler(IMetadataReader metadataReader, ILogger<UpdateResourceCommandHandler> logger) : ICommandHandler<UpdateResourceCommand>
    {
        private readonly IMetadataReader _metadataReader = metadataReader;
        private readonly ILogger<UpdateResourceCommandHandler> _logger = logger;

        /// <inheritdoc/>
        public async Task HandleAsync(UpdateResourceCommand command, CancellationToken cancellationToken = default)
        {
            // Uses `?.` because this log runs before the null check on the update model.
            _logger.LogInformation("Update resource {resourceKey} from solution {solution} to type {type}", command.ProjectKey, command.Context, command.ResourceUpdateModel?.Type);

            if (command.ResourceUpdateModel == null)
            {
                _logger.LogError("Invalid resource update model.");
                throw new ValidationException(nameof(command.ResourceUpdateModel), "2018", Resource.Resource_InvalidType);
            }

            // Collects the kind of every metadata entry; these are the kinds the handler accepts.
            var supportedKinds = (await _metadataReader.GetAsync(cancellationToken))
                .Select(m => m.Kind)
                .ToList();

            // The comparison ignores case, so a command kind of "queue" matches metadata kind
            // "Queue".
            if (!supportedKinds.Any(metadataKind =>
                string.Equals(metadataKind, command.Kind, StringComparison.OrdinalIgnoreCase)))
            {
                _logger.LogError("Resource metadata not found for kind: {kind}", command.Kind);
                throw new ValidationException(nameof(command.ResourceUpdateModel), "2018", LocalizableMessage.Create("Metadata_MetadataKindTypeNotFound", command.Kind, string.Empty).ToString());
            }

            // `?.` keeps a null type as null instead of throwing.
            var type = command.ResourceUpdateModel.Type?.ToLowerFirstChar();
            await UpdateResourceTypeInSolutionAsync(command.Context, command.ProjectKey, command.Kind, type, cancellationToken);
        }

        private async Task UpdateResourceTypeInSolutionAsync(ISolutionContext context, Guid resourceProjectKey, string resourceKind, string? updatedType, CancellationToken cancellationToken)
        {
            var solutionDefinition = await context.LoadAsync(cancellationToken);
            _logger.LogError("Update type to {type} for resource {resourceKey} from solution {solution}", updatedType, resourceProjectKey, context);

            // The resource is found by project key together with kind.
            var resource = solutionDefinition.GetResource(resourceProjectKey, resourceKind);
            resource.Type = updatedType;
            // The identifier is taken after Type has already been assigned above.
            var typeProp = (await _metadataReader.GetMetadataPropertiesAsync(resource.ToResourceIdentifier(), cancellationToken))
                .FirstOrDefault(p => string.Equals(p.Property, "type", StringComparison.OrdinalIgnoreCase));

            if (typeProp != null)
            {
                // The spec key uses the metadata property's own casing, so metadata "Type" writes
                // spec["Type"].
                resource.Spec[typeProp.Property] = updatedType;
            }

            // Both the Type assignment and the spec edit exist only in memory until this call.
            await context.SaveChangesAsync(cancellationToken);
        }
    }
}
