/*
 * Cursor search input: the entity type is required at construction, while the term, subtypes,
 * cursor and page size are optional.
 */
namespace UiPath.ResourceBuilder.Clients.ResourceCatalog.Models;

public class ResourceCatalogCursorSearchRequest(string entityType)
{
    public string? SearchTerm { get; set; }
    public string EntityType { get; set; } = entityType;
    public string[]? EntitySubtypes { get; set; }

    public string? PageCursor { get; set; }
    public int? PageSize { get; set; }
}
