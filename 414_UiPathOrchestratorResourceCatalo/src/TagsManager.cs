using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using UiPath.Orchestrator.Core.Model.Tags;
using UiPath.ResourceCatalogService.Client.Models;

namespace UiPath.Orchestrator.ResourceCatalog
{
    /// <summary>
    /// Applies the catalog's tag changes to the tags of every tenant that holds them (by the tag's
    /// key), in the caller's unit of work.
    /// </summary>
    public class TagsManager : ITagsManager, ITransientDependency
    {
        private readonly IRepository<UiTag, long> _tagRepository;

        public TagsManager(IRepository<UiTag, long> tagRepository)
        {
            _tagRepository = tagRepository;
        }

        public async Task UpdateTagAsync(TagModel oldTag, TagModel newTag)
        {
            foreach (var tag in await _tagRepository.GetAllListAsync(t => t.Key == oldTag.Key))
            {
                tag.Name = newTag.Name;
                tag.DisplayName = newTag.DisplayName;
                tag.Value = newTag.Value;
                await _tagRepository.UpdateAsync(tag);
            }
        }

        public Task DeleteTagAsync(TagModel tag) => _tagRepository.DeleteAsync(t => t.Key == tag.Key);
    }
}
