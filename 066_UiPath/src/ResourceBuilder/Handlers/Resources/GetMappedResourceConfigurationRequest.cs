/*
 * Builds the configuration view of one resource definition for a response. The spec is first
 * converted to a plain string-keyed dictionary, then the metadata for that single resource is
 * loaded and keyed by property name. For artefact resources, the resolved spec enhancer is given
 * the context, the resource, the metadata and the spec. The spec is masked last, using the same
 * metadata to find secret properties, and is returned with the resource's key, locks and API
 * version.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Helpers;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Serialization;
using UiPath.ResourceBuilder.Services;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public record GetMappedResourceConfigurationRequest(ISolutionContext Context, ResourceDefinition Resource) : IRequest<ResourceConfiguration>;

public class GetMappedResourceConfigurationRequestHandler : IRequestHandler<GetMappedResourceConfigurationRequest, ResourceConfiguration>
{
    private readonly ILogger<GetMappedResourceConfigurationRequestHandler> _logger;
    private readonly IMetadataReader _metadataReader;
    private readonly IArtifactResourceSpecEnhancer _specEnhancer;
    private readonly IAgnosticObjectSerializer _agnosticObjectSerializer;

    public GetMappedResourceConfigurationRequestHandler(
        ILogger<GetMappedResourceConfigurationRequestHandler> logger,
        IMetadataReader metadataReader,
        IArtifactResourceSpecEnhancer specEnhancer,
        IAgnosticObjectSerializer agnosticObjectSerializer)
    {
        _logger = logger;
        _metadataReader = metadataReader;
        _specEnhancer = specEnhancer;
        _agnosticObjectSerializer = agnosticObjectSerializer;
    }

    public async Task<ResourceConfiguration> HandleAsync(GetMappedResourceConfigurationRequest request, CancellationToken cancellationToken = default)
    {
        Dictionary<string, object?> spec = _agnosticObjectSerializer.MakeAgnostic<Dictionary<string, object?>>(request.Resource.Spec);

        Dictionary<ResourceIdentifier, ResourcePropertyMetadata[]> metadata = await _metadataReader.GetMetadataPropertiesAsync([request.Resource.ToResourceIdentifier()], cancellationToken);
        // Only one identifier is requested, so only the first entry is read. First() throws if the
        // metadata dictionary comes back empty, and ToDictionary throws if two metadata items
        // share a Property name.
        Dictionary<string, ResourcePropertyMetadata> propertiesMetadata = metadata.First().Value.ToDictionary(x => x.Property, x => x);

        // Non-artefact resources skip the enhancer entirely. Their spec goes straight to masking
        // as converted.
        if (request.Resource.IsArtefactResource)
        {
            _logger.LogInformation("Resolved IArtifactResourceSpecEnhancer of type: {SpecEnhancerType}", _specEnhancer.GetType().FullName);

            // Execute the enhancer
            await _specEnhancer.EnhanceSpecAsync(request.Context, request.Resource, propertiesMetadata, spec!, cancellationToken);
        }

        // Masking reads the same spec dictionary that was passed to the enhancer, so it runs after
        // any enhancement. The result may be null.
        Dictionary<string, object?>? maskedSpec = ResourceConfigurationSpecHelper.GetMaskedSecretSpecProperties(propertiesMetadata, spec);

        // The key, locks and API version are taken as-is from the request's resource. Only Spec
        // passes through the conversion and masking steps.
        return new ResourceConfiguration(request.Resource.Key)
        {
            Spec = maskedSpec,
            Locks = request.Resource.Locks,
            ApiVersion = request.Resource.ApiVersion
        };
    }
}
