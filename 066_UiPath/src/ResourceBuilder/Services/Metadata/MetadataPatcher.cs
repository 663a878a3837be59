/*
 * Recomputes the ReadOnly and IsDesignTimeEditable flags on each property spec of each metadata
 * version, in place, based on whether that version supports inline creation. It returns the
 * patched items as a list.
 */
using UiPath.ResourceBuilder.Helpers;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Services.Metadata;

internal class MetadataPatcher : IMetadataPatcher
{
    public List<ResourceMetadata> Patch(IEnumerable<ResourceMetadata> resourceMetadata)
    {
        foreach (var version in resourceMetadata.SelectMany(rm => rm.Versions))
        {
            foreach (var rpm in version.Spec)
            {
                // ReadOnly is assigned before IsDesignTimeEditable is computed, but the
                // editability check calls IsReadOnly directly on the source flag, so the order
                // does not affect the result.
                rpm.ReadOnly = IsReadOnly(rpm, version.SupportsInLineCreation);
                rpm.IsDesignTimeEditable = IsDesignTimeEditable(rpm, version.SupportsInLineCreation);
            }
        }

        return resourceMetadata.ToList();
    }
    
    private static bool IsReadOnly(ResourcePropertyMetadata resourcePropertyMetadata, bool supportsInLineCreation)
    {
        // A property keeps its read-only flag only when inline creation is unsupported. For
        // example, IsReadOnly true with SupportsInLineCreation true gives false, and with
        // SupportsInLineCreation false gives true.
        return resourcePropertyMetadata.IsReadOnly && !supportsInLineCreation;
    }

    private static bool IsDesignTimeEditable(ResourcePropertyMetadata resourcePropertyMetadata,
        bool supportsInLineCreation)
    {
        // The property is editable only if all four checks pass. Any one of these makes it false:
        // it is a reference property, it is effectively read-only, it is design-time read-only, or
        // the helper lists it as non-editable.
        return !resourcePropertyMetadata.IsAnyReferenceProperty 
               && !IsReadOnly(resourcePropertyMetadata, supportsInLineCreation) 
               && !resourcePropertyMetadata.IsDesignTimeReadOnly 
               && !ResourceConfigurationSpecHelper.IsNonEditableProperty(resourcePropertyMetadata.Property);
    }
}
