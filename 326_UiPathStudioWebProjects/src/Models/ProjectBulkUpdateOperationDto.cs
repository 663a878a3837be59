/*
 * Describes one change in a bulk project update: an operation on a file or folder, its paths and
 * names, plus JSON-ignored helpers used for local ordering and filtering.
 */
using Newtonsoft.Json;

namespace UiPath.Studio.WebProjects.Models
{
    public class ProjectBulkUpdateOperationDto
    {
        public ProjectBulkUpdateOperationType Operation { get; set; }

        public ProjectBulkUpdateResourceType ResourceType { get; set; }

        public string Path { get; set; }

        public string OldPath { get; set; }

        public string Name { get; set; }

        public string OldName { get; set; }

        public string ArchiveId { get; set; }

        [JsonIgnore]
        public string LocalResourcePath { get; set; }

        /// <summary>
        /// The root "." has depth 0; "a/b" splits into two segments, giving depth 2.
        /// </summary>
        [JsonIgnore]
        public int PathDepth => Path == "." ? 0 : Path.Split('/').Length;
        
        [JsonIgnore]
        public bool IsFileAddedOrUpdated => ResourceType == ProjectBulkUpdateResourceType.File && (Operation == ProjectBulkUpdateOperationType.Add || Operation == ProjectBulkUpdateOperationType.Update);
    }
}
