using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Retention.Releases.Workers;

/// <summary>
/// One CSV row per archived job: the deleted job's columns and its history.
/// </summary>
public class JobArchiveRetentionPolicyModel : JobDeleteRetentionPolicyModel
{
    [Reportable(Index = 8, Name = nameof(Resource.History), ResourceType = typeof(Resource))]
    public string History { get; set; }
}
