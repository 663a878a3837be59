/*
 * One page of folder-entity search results, with an optional total count and next and previous
 * page cursors.
 */
namespace UiPath.ResourceBuilder.Clients.ResourceCatalog.Models;

public class FolderEntityModelCursorPaginationResultDto
{
    public IReadOnlyList<FolderEntityModelDto>? Items { get; set; }

    public int? TotalCount { get; set; }

    public string? NextPage { get; set; }

    public string? PreviousPage { get; set; }
}
