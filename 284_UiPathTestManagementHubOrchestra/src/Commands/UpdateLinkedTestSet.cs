/*
 * Updates a linked test set identified by Guid. It carries the numeric test set id, an optional
 * key, a coverage switch and an optional last modification time. Only the last one has an explicit
 * camel-case JSON name.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class UpdateLinkedTestSet : BaseEntityCommand
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public long TestSetId { get; set; }

    [JsonProperty]
    public Guid? TestSetKey { get; set; }
    
    [JsonProperty]
    public bool EnableCoverage { get; set; }

    [JsonProperty("lastModificationTime")]
    public DateTime? LastModificationTime { get; set; }
}
