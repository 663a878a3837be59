using System.Threading.Tasks;
using UiPath.ResourceCatalogService.Client.Models;

namespace UiPath.Orchestrator.ResourceCatalog
{
    /// <summary>
    /// Applies the catalog's tag changes to the tags the orchestrator holds.
    /// </summary>
    public interface ITagsManager
    {
        Task UpdateTagAsync(TagModel oldTag, TagModel newTag);
        Task DeleteTagAsync(TagModel tag);
    }
}
