/*
 * A smaller tenant model holding only the id, name, global id and two flags, mapped to JSON by
 * Json.NET under the same keys Tenant uses. It has no normalized name and no partition.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    public class TenantDto
    {
        public TenantDto()
        {
        }
        /// <summary>
        /// Every argument is optional, so any value left out, Name included, stays null.
        /// </summary>
        public TenantDto(int? id = default, string name = default, Guid? globalId = default, bool? enableBasicAuth = default, bool? isActive = default)
        {
            Id = id;
            Name = name;
            GlobalId = globalId;
            EnableBasicAuth = enableBasicAuth;
            IsActive = isActive;
        }

        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "globalId")]
        public Guid? GlobalId { get; set; }

        [JsonProperty(PropertyName = "enableBasicAuth")]
        public bool? EnableBasicAuth { get; set; }

        [JsonProperty(PropertyName = "isActive")]
        public bool? IsActive { get; set; }
    }
}
