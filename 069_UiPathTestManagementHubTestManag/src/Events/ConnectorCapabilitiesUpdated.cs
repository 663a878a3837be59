/*
 * Event message that pairs a connector Id with four boolean sync flags, each serialized under an
 * explicit camelCase JSON key.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class ConnectorCapabilitiesUpdated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    /// <summary>
    /// The JSON key is fixed here, so renaming a flag property leaves the wire format unchanged.
    /// </summary>
    [JsonProperty("syncRequirements")]
    public bool SyncRequirements{ get; set; }

    [JsonProperty("syncDefects")]
    public bool SyncDefects { get; set; }

    [JsonProperty("syncTestCases")]
    public bool SyncTestCases { get; set; }

    [JsonProperty("syncExecutions")]
    public bool SyncExecutions { get; set; }
}
