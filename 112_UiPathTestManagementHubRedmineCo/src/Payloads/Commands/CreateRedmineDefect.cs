/*
 * Command payload holding a defect's name and description, the test management defect and project
 * ids, and the ids of any linked test management requirements.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;

using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using UiPath.TestManagementHub.Common.Messaging;

public class CreateRedmineDefect : CommandBase
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("tmDefectId")]
    public Guid TmDefectId { get; set; }

    [JsonProperty("tmProjectId")]
    public Guid TmProjectId { get; set; }

    /// <summary>
    /// The JSON key is linkedTmhRequirements, not the property name, so senders must use that key
    /// for the list to bind.
    /// </summary>
    [JsonProperty("linkedTmhRequirements")]
    public IEnumerable<Guid> LinkedTmRequirements { get; set; }
}
