/*
 * Takes any metadata sequence and returns a concrete list of ResourceMetadata.
 */
using UiPath.ResourceBuilder.Models.Response;

namespace UiPath.ResourceBuilder.Services.Metadata;

public interface IMetadataPatcher
{
    List<ResourceMetadata> Patch(IEnumerable<ResourceMetadata> resourceMetadata);
}
