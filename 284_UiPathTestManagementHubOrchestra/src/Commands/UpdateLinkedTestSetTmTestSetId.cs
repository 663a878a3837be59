/*
 * Sets the test set id on the linked test set with the given Guid.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class UpdateLinkedTestSetTmTestSetId : CommandBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid TmTestSetId { get; set; }
}
