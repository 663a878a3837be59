namespace UiPath.ResourceCatalogService.Core;

/// <summary>
/// A label is a name alone; a value tag is a name with a value.
/// </summary>
public enum TagType
{
    Label = 0,
    Value = 1,
}
