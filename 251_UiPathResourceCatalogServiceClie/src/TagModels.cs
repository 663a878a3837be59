using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace UiPath.ResourceCatalogService.Client.Models
{
    /// <summary>
    /// A tag or label of an account, as the catalog service sends and takes it.
    /// </summary>
    public class LabelModel
    {
        [JsonProperty(PropertyName = "key")]
        public Guid? Key { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }

        [JsonProperty(PropertyName = "type")]
        public TagType? Type { get; set; }

        [JsonProperty(PropertyName = "accountKey")]
        public Guid? AccountKey { get; set; }

        [JsonProperty(PropertyName = "tenantKey")]
        public Guid? TenantKey { get; set; }
    }

    /// <summary>
    /// A tag as the catalog's ledger events carry it (old and new values of an update, or the deleted tag).
    /// </summary>
    public class TagModel : LabelModel
    {
    }

    /// <summary>
    /// One page of tags and the total count.
    /// </summary>
    public class LabelModelPaginationResult
    {
        [JsonProperty(PropertyName = "count")]
        public long? Count { get; set; }

        [JsonProperty(PropertyName = "value")]
        public IList<LabelModel> Value { get; set; }
    }

    /// <summary>
    /// Search filters of the tag list.
    /// </summary>
    public class TagFilterModel
    {
        [JsonProperty(PropertyName = "accountKey")]
        public Guid? AccountKey { get; set; }

        [JsonProperty(PropertyName = "startsWith")]
        public string StartsWith { get; set; }

        [JsonProperty(PropertyName = "skip")]
        public int? Skip { get; set; }

        [JsonProperty(PropertyName = "take")]
        public int? Take { get; set; }

        [JsonProperty(PropertyName = "offset")]
        public string Offset { get; set; }

        [JsonProperty(PropertyName = "orderByDirection")]
        public OrderByDirection? OrderByDirection { get; set; }

        [JsonProperty(PropertyName = "pageDirection")]
        public PageDirection? PageDirection { get; set; }

        [JsonProperty(PropertyName = "type")]
        public TagType? Type { get; set; }
    }

    public enum OrderByDirection
    {
        Ascending,
        Descending
    }

    public enum PageDirection
    {
        Next,
        Previous
    }

    /// <summary>
    /// Scope of a catalog entity.
    /// </summary>
    public enum EntityScope
    {
        Tenant,
        Folder,
        Global
    }

    /// <summary>
    /// A folder as the catalog's ledger events carry it.
    /// </summary>
    public class FolderModel
    {
        [JsonProperty(PropertyName = "key")]
        public Guid Key { get; set; }

        [JsonProperty(PropertyName = "accountKey")]
        public Guid AccountKey { get; set; }

        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "fullyQualifiedName")]
        public string FullyQualifiedName { get; set; }

        [JsonProperty(PropertyName = "type")]
        public FolderType? Type { get; set; }
    }
}
