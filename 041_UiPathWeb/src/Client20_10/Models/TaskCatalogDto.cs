/*
 * Holds a task catalog as read back in JSON: name, description, last modification time and id, any
 * of which may be null. There is no Validate method, so no length or presence rule is enforced on
 * this side.
 */
namespace UiPath.Web.Client20_10.Models
{
    using System;
    using System.Net.Http;
    using System.Runtime;
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public class TaskCatalogDto
    {
        public TaskCatalogDto()
        {
        }

        public TaskCatalogDto(string name = default(string), string description = default(string), System.Nullable<System.DateTime> lastModificationTime = default(System.Nullable<System.DateTime>), System.Nullable<long> id = default(System.Nullable<long>))
        {
            Name = name;
            Description = description;
            LastModificationTime = lastModificationTime;
            Id = id;
        }

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }

        /// <summary>
        /// Stays null when the JSON omits the key or the parameterless constructor is used.
        /// </summary>
        [JsonProperty(PropertyName = "LastModificationTime")]
        public System.Nullable<System.DateTime> LastModificationTime { get; set; }

        [JsonProperty(PropertyName = "Id")]
        public System.Nullable<long> Id { get; set; }
    }
}
