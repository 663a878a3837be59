/*
 * Paging cursor that holds a resource name, a catalog cursor and a direction. It travels as
 * Base64-encoded UTF-8 JSON of the whole object. An empty cursor encodes to null, and a null or
 * empty string decodes to Empty(), so a Previous cursor with no name and no catalog cursor comes
 * back as Next.
 */
using System;
using System.Text;
using System.Text.Json;
using UiPath.ResourceBuilder.Models.Helpers;

namespace UiPath.ResourceBuilder.Models.Internal;

public class ResourceSearchCursor
{
    public string? Name { get; set; }

    public string? ResourceCatalogCursor { get; set; }

    public InternalPageDirection PageDirection { get; set; } = InternalPageDirection.Next;

    /// <summary>
    /// Direction is ignored, so only the two strings decide emptiness.
    /// </summary>
    public bool IsEmpty()
    {
        return string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(ResourceCatalogCursor);

    }

    public static ResourceSearchCursor Empty()
    {
        return new ResourceSearchCursor
        {
            Name = null,
            ResourceCatalogCursor = null,
            PageDirection = InternalPageDirection.Next
        };
    }

    public static ResourceSearchCursor Next(string? resourceName, string? resourceCatalogCursor)
    {
        return new ResourceSearchCursor
        {
            Name = resourceName,
            ResourceCatalogCursor = resourceCatalogCursor,
            PageDirection = InternalPageDirection.Next
        };
    }

    public static ResourceSearchCursor Previous(string? resourceName, string? resourceCatalogCursor)
    {
        return new ResourceSearchCursor
        {
            Name = resourceName,
            ResourceCatalogCursor = resourceCatalogCursor,
            PageDirection = InternalPageDirection.Previous
        };
    }

    public string? ToBase64String()
    {
        return IsEmpty()
            ? null
            : Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(this)));
    }

    /// <summary>
    /// Text that is not valid Base64 or valid JSON makes the decode or deserialize call throw
    /// instead of falling back to Empty().
    /// </summary>
    public static ResourceSearchCursor FromBase64String(string? base64String)
    {
        return !string.IsNullOrEmpty(base64String)
            ? JsonSerializer.Deserialize<ResourceSearchCursor>(Encoding.UTF8.GetString(Convert.FromBase64String(base64String)))!
            : Empty();
    }
}
