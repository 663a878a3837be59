/*
 * Describes a partition as JSON: a Guid identity, nullable type and status enums, an allowed
 * identity provider string, a name and a language. Every property is nullable, and each
 * constructor parameter defaults to null. PartitionDtoPagedResultDto carries a list of these
 * alongside a total count.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.IdentityServer.Client.Models
{
    public class PartitionDto
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PartitionDto"/> class.
        /// </summary>
        public PartitionDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PartitionDto"/> class.
        /// </summary>
        public PartitionDto(System.Guid? globalId = default(System.Guid?), PartitionType? type = default(PartitionType?), PartitionStatus? status = default(PartitionStatus?), string allowedIdp = default(string), string name = default(string), string language = default(string))
        {
            GlobalId = globalId;
            Type = type;
            Status = status;
            AllowedIdp = allowedIdp;
            Name = name;
            Language = language;
        }

        [JsonProperty(PropertyName = "globalId")]
        public System.Guid? GlobalId { get; set; }

        /// <summary>
        /// No converter attribute is set on Type or Status. Whether they are written as names or
        /// numbers therefore depends on the serializer settings in use.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public PartitionType? Type { get; set; }

        [JsonProperty(PropertyName = "status")]
        public PartitionStatus? Status { get; set; }

        [JsonProperty(PropertyName = "allowedIdp")]
        public string AllowedIdp { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "language")]
        public string Language { get; set; }

    }
}
