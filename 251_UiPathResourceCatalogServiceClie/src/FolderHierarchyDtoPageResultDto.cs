using System.Collections.Generic;

using Newtonsoft.Json;

namespace UiPath.ResourceCatalogService.Client.Models
{
    /// <summary>
    /// One page of folders plus a total count.
    /// </summary>
    public class FolderHierarchyDtoPageResultDto
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="FolderHierarchyDtoPageResultDto" /> class.
        /// </summary>
        public FolderHierarchyDtoPageResultDto() { }
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="FolderHierarchyDtoPageResultDto" /> class.
        /// </summary>
        public FolderHierarchyDtoPageResultDto(System.Collections.Generic.IList<FolderHierarchyDto> pageItems = default(System.Collections.Generic.IList<FolderHierarchyDto>), int? count = default(int?))
        {
            PageItems = pageItems;
            Count = count;
        }

        [JsonProperty(PropertyName = "pageItems")]
        public System.Collections.Generic.IList<FolderHierarchyDto> PageItems { get; set; }

        /// <summary>
        /// Nullable, so a missing count stays null instead of zero; it is not derived from the size
        /// of PageItems.
        /// </summary>
        [JsonProperty(PropertyName = "count")]
        public int? Count { get; set; }

    }
}
