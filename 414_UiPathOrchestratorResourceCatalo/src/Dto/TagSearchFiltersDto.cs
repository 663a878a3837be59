using UiPath.ResourceCatalogService.Client.Models;
using UiPath.ResourceCatalogService.Core;

namespace UiPath.Orchestrator.ResourceCatalog.Dto
{
    /// <summary>
    /// Tag list filters posted by the client.
    /// </summary>
    public class TagSearchFiltersDto
    {
        public string? StartsWith { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
        public string? Offset { get; set; }
        public OrderByDirection? OrderByDirection { get; set; }
        public PageDirection? PageDirection { get; set; }
        public TagType? Type { get; set; }
    }
}
