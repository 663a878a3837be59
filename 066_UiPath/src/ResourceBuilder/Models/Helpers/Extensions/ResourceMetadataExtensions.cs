using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Models.Helpers.Extensions;

internal static class ResourceMetadataExtensions
{
    /// <summary>
    /// Kind and type come from the metadata, but the version string comes from the given version's
    /// Uri.
    /// </summary>
    public static ResourceIdentifier ToResourceIdentifier(this ResourceMetadata resourceMetadata,
        ResourceMetadataVersion resourceVersion)
    {
        return new ResourceIdentifier(resourceMetadata.Kind, resourceMetadata.Type, resourceVersion.Version.Uri);
    }
}
