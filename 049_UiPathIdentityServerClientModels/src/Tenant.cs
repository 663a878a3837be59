/*
 * Describes a tenant as exchanged in JSON, with its partition given both as a numeric PartitionId
 * and as a nested Partition object. Json.NET can use the parameterless constructor and the
 * setters. The other constructor requires a name and a normalized name and leaves everything else
 * null by default.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    public class Tenant
    {
        public Tenant()
        {
        }
        public Tenant(string name, string normalizedName, int? id = default, Guid? globalId = default, bool? enableBasicAuth = default, bool? isActive = default, bool? isDeleted = default, int? partitionId = default, Partition partition = default)
        {
            Id = id;
            GlobalId = globalId;
            Name = name;
            NormalizedName = normalizedName;
            EnableBasicAuth = enableBasicAuth;
            IsActive = isActive;
            IsDeleted = isDeleted;
            // PartitionId and Partition are assigned independently, and nothing here checks that
            // PartitionId equals Partition.Id.
            PartitionId = partitionId;
            Partition = partition;
        }

        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "globalId")]
        public Guid? GlobalId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "normalizedName")]
        public string NormalizedName { get; set; }

        [JsonProperty(PropertyName = "enableBasicAuth")]
        public bool? EnableBasicAuth { get; set; }

        [JsonProperty(PropertyName = "isActive")]
        public bool? IsActive { get; set; }

        /// <summary>
        /// IsDeleted is kept apart from IsActive, so either one may be true, false or null
        /// regardless of the other.
        /// </summary>
        [JsonProperty(PropertyName = "isDeleted")]
        public bool? IsDeleted { get; set; }

        [JsonProperty(PropertyName = "partitionId")]
        public int? PartitionId { get; set; }

        [JsonProperty(PropertyName = "partition")]
        public Partition Partition { get; set; }
    }
}
