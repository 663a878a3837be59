/*
 * Event that reports the result of syncing a defect: its id, a SyncStatus, and the key and
 * external URL of the synced item.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Events
{
    public class ConnectorDefectSynced : EventBase
    {
        /// <summary>
        /// A bare [JsonProperty] keeps the C# name, while the other properties get the camelCase
        /// names given.
        /// </summary>
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty("syncStatus")]
        public SyncStatus SyncStatus { get; set; }

        [JsonProperty]
        public string Key { get; set; }

        [JsonProperty("externalUrl")]
        public string ExternalUrl { get; set; }
    }
}
