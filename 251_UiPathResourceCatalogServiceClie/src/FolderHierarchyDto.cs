/*
 * Holds one folder record for JSON exchange, with each property bound by Newtonsoft.Json to a
 * camelCase field name. Every property is nullable, so a field missing from the payload is left as
 * null after deserialization.
 */
using System;

using Newtonsoft.Json;

namespace UiPath.ResourceCatalogService.Client.Models
{
    public class FolderHierarchyDto
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FolderHierarchyDto" />
        /// class.
        /// </summary>
        public FolderHierarchyDto() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="FolderHierarchyDto" />
        /// class.
        /// </summary>
        public FolderHierarchyDto(Guid? key = default(Guid?), string fullyQualifiedName = default(string), string description = default(string), bool? isPersonal = default(bool?), Guid? parentKey = default(Guid?), bool? hasChildren = default(bool?), FolderType? folderType = default(FolderType?))
        {
            // Every parameter defaults to null, so callers can pass any subset by name; values are
            // copied into the properties unchecked.
            Key = key;
            FullyQualifiedName = fullyQualifiedName;
            Description = description;
            IsPersonal = isPersonal;
            ParentKey = parentKey;
            HasChildren = hasChildren;
            FolderType = folderType;
        }

        /// <summary>
        /// Renaming a C# property keeps serialization working, but changing the spelling of a
        /// PropertyName string stops that JSON field from binding.
        /// </summary>
        [JsonProperty(PropertyName = "key")]
        public Guid? Key { get; set; }

        [JsonProperty(PropertyName = "fullyQualifiedName")]
        public string FullyQualifiedName { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "isPersonal")]
        public bool? IsPersonal { get; set; }

        [JsonProperty(PropertyName = "parentKey")]
        public Guid? ParentKey { get; set; }

        [JsonProperty(PropertyName = "hasChildren")]
        public bool? HasChildren { get; set; }

        [JsonProperty(PropertyName = "folderType")]
        public FolderType? FolderType { get; set; }

    }
}
