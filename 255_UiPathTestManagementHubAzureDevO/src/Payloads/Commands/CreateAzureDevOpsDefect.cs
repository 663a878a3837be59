/*
 * Command asking for a defect to be created in Azure DevOps from a defect record, carrying its
 * name, description, TmDefectId, TmProjectId and linked requirement ids.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands
{
    public class CreateAzureDevOpsDefect : Common.Messaging.CommandBase
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "tmDefectId")]
        public Guid TmDefectId { get; set; }

        [JsonProperty(PropertyName = "tmProjectId")]
        public Guid TmProjectId { get; set; }

        /// <summary>
        /// The JSON key is linkedTmhRequirements, which differs from the property name, so senders
        /// must use that exact key. If the key is absent, the list stays null.
        /// </summary>
        [JsonProperty(PropertyName = "linkedTmhRequirements")]
        public IEnumerable<Guid> LinkedTmRequirements { get; set; }
    }
}
