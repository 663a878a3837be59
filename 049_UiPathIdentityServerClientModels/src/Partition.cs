/*
 * Holds a partition record that Json.NET reads and writes under camel-case keys. Every property is
 * settable, so an instance can be built empty for deserialization or filled through the
 * constructor.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    public class Partition
    {
        public Partition()
        {
        }
        /// <summary>
        /// Type and GlobalId must be supplied here, while Id and Status stay null unless given.
        /// </summary>
        public Partition(PartitionType type, Guid globalId, int? id = default, PartitionStatus? status = default)
        {
            Id = id;
            Type = type;
            GlobalId = globalId;
            Status = status;
        }

        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "type")]
        public PartitionType Type { get; set; }

        [JsonProperty(PropertyName = "globalId")]
        public Guid GlobalId { get; set; }

        [JsonProperty(PropertyName = "status")]
        public PartitionStatus? Status { get; set; }
    }
}
