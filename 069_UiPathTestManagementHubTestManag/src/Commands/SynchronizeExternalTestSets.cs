/*
 * Command listing external test set ids, each paired with its Source, to synchronize into one
 * project.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class SynchronizeExternalTestSets : CommandBase
{
    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    /// <summary>
    /// Tuple element names are compile-time only, so Newtonsoft writes each pair as Item1 and
    /// Item2.
    /// </summary>
    [JsonProperty("externalTestSetIds")]
    public IEnumerable<(Guid Id, Source Source)> ExternalTestSetIds { get; set; }
}
