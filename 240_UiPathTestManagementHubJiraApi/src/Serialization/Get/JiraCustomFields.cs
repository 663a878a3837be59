using System.Collections.Generic;

using Newtonsoft.Json;

namespace UiPath.TestManagementHub.JiraApi.Serialization.Get
{
    /// <summary>
    /// Holds a list of all custom fields from Jira.
    /// </summary>
    public class JiraCustomFields
    {
        /// <summary>
        /// List of all the custom fields.
        /// </summary>
        [JsonProperty]
        public IList<JiraCustomField> Values { get; set; }
    }

    /// <summary>
    /// Holds a specific custom field.
    /// </summary>
    public class JiraCustomField
    {
        /// <summary>
        /// ID of the custom field.
        /// </summary>
        [JsonProperty]
        public string Id { get; set; }

        /// <summary>
        /// Name of the custom field.
        /// </summary>
        [JsonProperty]
        public string Name { get; set; }

        /// <summary>
        /// Description of the custom field.
        /// </summary>
        [JsonProperty]
        public string Description { get; set; }

        /// <summary>
        /// Type of the custom field.
        /// </summary>
        [JsonProperty]
        public string Type { get; set; }

        /// <summary>
        /// Repository endpoint.
        /// </summary>
        [JsonProperty]
        public string Self { get; set; }
    }
}
