/*
 * Command to create a qTest defect from a hub defect, carrying its text, its hub defect and
 * project ids and linked hub requirements.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;

public class CreateQtestDefect : CommandBase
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
    /// The JSON key "linkedTmhRequirements" differs from the property name, so senders must use the
    /// key.
    /// </summary>
    [JsonProperty("linkedTmhRequirements")]
    public IEnumerable<Guid> LinkedTmRequirements { get; set; }
}
