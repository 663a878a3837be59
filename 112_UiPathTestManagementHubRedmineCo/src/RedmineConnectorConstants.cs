using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Redmine.Connector;

/// <summary>
/// Defaults of the tracker settings: no defect tracker (Id -1, Name "None") and no requirement
/// trackers; the option lists of the form are filled from the server's trackers.
/// </summary>
public static class RedmineConnectorConstants
{
    public const string NONE = "None";

    public static readonly IEnumerable<RedmineTrackerDto> RequirementTypesNone = Array.Empty<RedmineTrackerDto>();

    public static readonly RedmineTrackerDto DefectTypeNoneObject = new RedmineTrackerDto { Id = -1, Name = NONE };

    public static string[] RequirementTypes { get; } = Array.Empty<string>();

    public static string[] DefectTypes { get; } = Array.Empty<string>();
}
