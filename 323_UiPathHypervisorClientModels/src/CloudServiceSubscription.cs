/*
 * Common shape of a cloud subscription read from the service. AzureSubscription, AWSSubscription
 * and GCPSubscription inherit it, and their constructors forward key, name, timestamps and
 * description here before setting their own fields.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    public class CloudServiceSubscription
    {
        /// <summary>
        /// Initializes a new instance of the CloudServiceSubscription class.
        /// </summary>
        public CloudServiceSubscription()
        {
        }

        /// <summary>
        /// Initializes a new instance of the CloudServiceSubscription class.
        /// </summary>
        public CloudServiceSubscription(System.Guid key, string name, System.DateTime insertedDateTime, System.DateTime updatedDateTime, string description = default(string))
        {
            // Key, name and both timestamps are required constructor arguments, and only
            // description defaults to null. With the parameterless constructor, an unset Key stays
            // Guid.Empty and unset timestamps stay DateTime.MinValue.
            Key = key;
            Name = name;
            Description = description;
            InsertedDateTime = insertedDateTime;
            UpdatedDateTime = updatedDateTime;
        }

        [JsonProperty(PropertyName = "Key")]
        public System.Guid Key { get; set; }

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "InsertedDateTime")]
        public System.DateTime InsertedDateTime { get; set; }

        [JsonProperty(PropertyName = "UpdatedDateTime")]
        public System.DateTime UpdatedDateTime { get; set; }
    }
}
