/*
 * Defect data whose link and link label prefer the first synced outside defect over the stored
 * values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;


namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class DefectDto : BaseDto
{
    [JsonProperty("priority")]
    public string Priority { get; set; }
    
    [JsonProperty("status")]
    public string Status { get; set; }

    /// <summary>
    /// This list is excluded from JSON and only feeds the Link and LinkLabel getters.
    /// </summary>
    [JsonIgnore]
    public List<ConnectorDefectSynced> SyncedDefects { get; set; }

    private string _link;

    [JsonProperty("link")]
    public string Link {
        // The getter falls back to the stored value when the list is null or empty, or when the
        // first entry has no ExternalUrl. Setting the property only changes that fallback.
        get => SyncedDefect?.ExternalUrl ?? _link;
        set => _link = value;
    }

    private string _linkLabel;

    [JsonProperty("linkLabel")]
    public string LinkLabel {
        // The same fallback applies to Key. For example, a synced Key "ABC-1" hides a stored label
        // "Bug", while an empty list returns "Bug".
        get => SyncedDefect?.Key ?? _linkLabel;
        set => _linkLabel = value;
    }

    private ConnectorDefectSynced SyncedDefect => SyncedDefects?.Any() == true ? SyncedDefects[0] : null;

    public SyncStatus SyncStatus { get; set; }
}
