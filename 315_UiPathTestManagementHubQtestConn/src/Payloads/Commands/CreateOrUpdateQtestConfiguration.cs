/*
 * Create-or-update configuration command that adds defect type, requirement types and a yes/no
 * test-case choice to the inherited connection fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;

public class CreateOrUpdateQtestConfiguration : QtestConfigurationBase
{
    [JsonProperty("defectType")]
    public QtestFieldTypeDto DefectType { get; set; }

    /// <summary>
    /// The JSON key is the singular "requirementType" even though the property holds a list.
    /// </summary>
    [JsonProperty("requirementType")]
    public IEnumerable<QtestFieldTypeDto> RequirementTypes { get; set; }

    /// <summary>
    /// StringEnumConverter reads and writes the choice by its enum name, such as "Yes", rather than
    /// by number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonProperty("manageTestCasesInQtest")]
    public YesNoChoice ManageTestCasesInQTest { get; set; }
}
