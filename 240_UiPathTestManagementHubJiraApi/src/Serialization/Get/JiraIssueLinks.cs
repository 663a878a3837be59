/*
 * Deserializes the server's list of issue link types, each with an id, a name, inward and outward
 * wording, and a self address.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace UiPath.TestManagementHub.JiraApi.Serialization.Get
{
    public class JiraIssueLinks
    {
        /// <summary>
        /// Newtonsoft matches names case-insensitively by default, so issueLinkTypes in the JSON
        /// also binds here.
        /// </summary>
        [JsonProperty("IssueLinkTypes")]
        public List<IssueLinkType> IssueLinkTypes { get; set; }

        public class IssueLinkType
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Inward { get; set; }
            public string Outward { get; set; }
            public string Self { get; set; }
        }
    }
}
