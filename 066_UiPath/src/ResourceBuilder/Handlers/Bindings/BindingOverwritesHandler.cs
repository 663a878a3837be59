/*
 * Maps solution bindings to the resource overwrites to apply to them, and checks that the bindings
 * can be mapped at all. Both handlers first filter time-trigger bindings out of the passed
 * metadata. They then send a BindingOverwritesMappingRequest through the service provider, which
 * returns binding-to-resource-key mappings together with validation failures. The request handler
 * looks up each mapped key in the context's resource overwrites and builds a property dictionary
 * per binding override key. The validation command ignores the mappings and throws if any failures
 * came back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using UiPath.Solutions.Core.Abstractions.Bindings;
using UiPath.ResourceBuilder.Services;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Abstractions.Mediator;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.ResourceBuilder.Handlers.Bindings
{
    /// <summary>
    /// Pairs a binding with the key used to find its entry in the resource overwrites dictionary.
    /// </summary>
    public record BindingResourceMapping(BindingsResource<BaseMetadata> Binding, string ResourceKey);
    public record BindingOverwritesMappingResult(List<BindingResourceMapping> BindingResources, List<ValidationFailure> Failures);
    public record BindingOverwritesMappingRequest(ISolutionContext Context, BindingsMetadata Bindings) : IRequest<BindingOverwritesMappingResult>;

    public class BindingOverwritesHandler(
        IServiceProvider serviceProvider,
        IResourceOverwritesService resourceOverwritesService,
        ILogger<BindingOverwritesHandler> logger)
        : IRequestHandler<BindingOverwritesRequest, Dictionary<string, Dictionary<string, string>>>,
        ICommandHandler<BindingOverwritesValidationCommand>
    {
        public async Task<Dictionary<string, Dictionary<string, string>>> HandleAsync(BindingOverwritesRequest request, CancellationToken cancellationToken = default)
        {
            logger.LogInformation("Getting binding overwrites for solution {solution}", request.Context);

            // The filter replaces Resources on the request's own metadata object, so the mapping
            // request below and the caller both see the filtered list.
            RemoveTimeTriggerBindings(request.Bindings);

            var resourceMappingResult = await serviceProvider.SendRequestAsync<BindingOverwritesMappingRequest, BindingOverwritesMappingResult>(new BindingOverwritesMappingRequest(request.Context, request.Bindings), cancellationToken);

            var resourceMappings = resourceMappingResult.BindingResources;

            // Returning early skips the resource overwrites lookup when no binding was mapped.
            if (resourceMappings.Count == 0)
            {
                return new Dictionary<string, Dictionary<string, string>>();
            }

            var bindingOverwrites = new Dictionary<string, Dictionary<string, string>>();

            var resourceOverwrites = await resourceOverwritesService.GetResourceOverwritesAsync(request.Context, cancellationToken);

            foreach (var (binding, resourceKey) in resourceMappings)
            {
                // A binding whose resource has no overwrite is left out of the result rather than
                // given empty values.
                if (resourceOverwrites.TryGetValue(resourceKey, out var resourceOverwrite))
                {
                    // Connections and event triggers are addressed by connection id and folder
                    // key; every other type is addressed by folder path and name. Null values
                    // become empty strings, except ResourceName, which is copied as is.
                    var properties = binding.ResourceType is BindingsResourceType.Connection or BindingsResourceType.EventTrigger
                        ? new Dictionary<string, string>
                        {
                            { "ConnectionId", resourceOverwrite.ResourceKey ?? string.Empty },
                            { "folderKey", resourceOverwrite.FolderKey?.ToString() ?? string.Empty }
                        }
                        : new Dictionary<string, string>
                        {
                            { "folderPath", resourceOverwrite.FolderFullyQualifiedName ?? string.Empty },
                            { "name", resourceOverwrite.ResourceName }
                        };
                    // Dictionary.Add throws if two mapped bindings share the same OverrideKey.
                    bindingOverwrites.Add(binding.OverrideKey, properties);
                }
            }

            return bindingOverwrites;
        }

        public async Task HandleAsync(BindingOverwritesValidationCommand command, CancellationToken cancellationToken = default)
        {
            RemoveTimeTriggerBindings(command.Bindings);

            var resourceMappingResult = await serviceProvider.SendRequestAsync<BindingOverwritesMappingRequest, BindingOverwritesMappingResult>(new BindingOverwritesMappingRequest(command.Context, command.Bindings), cancellationToken);

            var failures = resourceMappingResult.Failures;

            // Any single failure is enough to reject the whole set, and every failure message is
            // logged before the throw.
            if (failures.Count > 0)
            {
                logger.LogError("Binding overwrites failures for solution {solution}: {failures}", command.Context, string.Join(", ", failures.Select(f => f.ErrorMessage)));
                throw new ValidationException(failures);
            }
        }

        /// <summary>
        /// Both handlers call this first, so time triggers never reach the mapping request.
        /// </summary>
        private static void RemoveTimeTriggerBindings(BindingsMetadata bindings) =>
            bindings.Resources = bindings.Resources.Where(r => r.ResourceType != BindingsResourceType.TimeTrigger).ToList();
    }
}
