/*
 * Partition entity with a required type and global id, plus a status; Json.NET writes both enums
 * as member names.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
    [Serializable]
    public class Partition
    {
        public int Id { get; set; }
        [Required]
        public PartitionType Type { get; set; }
        [Required]
        public Guid GlobalId { get; set; }
        public PartitionStatus Status { get; set; }
    }

    /// <summary>
    /// Members take implicit values from 0 in declaration order, so inserting one mid-list
    /// renumbers those after it.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PartitionStatus
    {
        Active,
        Deleted,
        Inactive
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum PartitionType
    {
        Host,
        Organization,
        Tenant,
        Any
    }
}
