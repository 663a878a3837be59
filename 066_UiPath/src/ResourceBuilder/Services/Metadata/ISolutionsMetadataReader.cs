/*
 * Single method that returns all solutions resource metadata as a list, with cancellation
 * optional.
 */
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Response;

namespace UiPath.ResourceBuilder.Services.Metadata;

public interface ISolutionsMetadataReader
{
    Task<List<ResourceMetadata>> GetAsync(CancellationToken cancellationToken = default);
}
