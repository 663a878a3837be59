/*
 * Asks for a test case to run against one automation, with one JSON object per input argument
 * variation. Both properties serialize under camel-case JSON names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class ExecuteTestCase : CommandBase
{
    [JsonProperty("automationId")]
    public Guid AutomationId { get; set; }

    [JsonProperty("inputArgumentsVariations")]
    public IEnumerable<JObject> InputArgumentsVariations { get; set; }
}
