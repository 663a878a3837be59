/*
 * A catalog entity paired with one folder holding it. The folder's key, names, type and path come
 * first, then the entity's key, name, description, type, subtype and source.
 */
namespace UiPath.ResourceBuilder.Clients.ResourceCatalog.Models;

public class FolderEntityModelDto
{
    public Guid? FolderKey { get; set; }
    public string? FolderName { get; set; }
    public string? FolderCode { get; set; }
    public string? FullyQualifiedName { get; set; }
    public RcsFolderType? FolderType { get; set; }
    public string? FolderPath { get; set; }

    public Guid? EntityKey { get; set; }
    public string? EntityName { get; set; }
    public string? EntityDescription { get; set; }
    public string? EntityType { get; set; }
    public string? EntitySubType { get; set; }
    public string? EntitySource { get; set; }
}
