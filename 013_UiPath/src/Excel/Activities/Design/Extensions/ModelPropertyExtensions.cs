/*
 * Extension helpers that read a designer model property's MetadataInfoAttribute entries. One
 * checks for a given key and the other lists all entries. Both accept a null property.
 */
using System.Linq;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Business;
using UiPath.Excel.Activities.Business;

namespace UiPath.Excel.Activities.Design.Extensions;

internal static class ModelPropertyExtensions
{
    public static bool HasMetadataAttributeWithKey(this ModelProperty property, string keyName)
    {
        // A null property, or a property with null attributes, has no metadata and gives false.
        var attributes = property?.Attributes;
        if (attributes == null)
        {
            return false;
        }

        foreach (var attribute in attributes)
        {
            try
            {
                // An attribute of another type yields a null Key through the as cast. The first
                // matching key returns early.
                if ((attribute as MetadataInfoAttribute)?.Key == keyName)
                {
                    return true;
                }
            }
            catch
            {
                // ignore casting exceptions
            }
        }

        return false;
    }

    public static IEnumerable<MetadataInfoAttribute> GetMetadata(this ModelProperty property)
    {
        // A null property yields null through ?., which is replaced by an empty sequence. ToList
        // takes a snapshot of the attributes.
        var metadataList = property?.Attributes.OfType<MetadataInfoAttribute>().ToList<MetadataInfoAttribute>();
        return metadataList ?? Enumerable.Empty<MetadataInfoAttribute>();
    }
}
