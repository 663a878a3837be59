/*
 * Command payload that adds, to the inherited Redmine connection settings, one defect tracker, a
 * list of requirement trackers and a polling interval, all under camelCase JSON keys.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;

using System.Collections.Generic;

using Newtonsoft.Json;

using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;

public class CreateOrUpdateRedmineConfiguration : RedmineConfigurationBase
{
    [JsonProperty("defectType")]
    public RedmineTrackerDto DefectType { get; set; }

    /// <summary>
    /// Requirements may map to several trackers, while defects map to exactly one.
    /// </summary>
    [JsonProperty("requirementType")]
    public IEnumerable<RedmineTrackerDto> RequirementType { get; set; }

    [JsonProperty("pollingInterval")]
    public int PollingInterval { get; set; }
}
