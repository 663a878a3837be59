using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup;

/// <summary>
/// Class that represent the unused references fix
/// </summary>
public class WorkflowCleanupFix
{
    /// <summary>
    /// The path of the completed workflow
    /// </summary>
    public string WorkflowFilePath { get; internal set; }

    /// <summary>
    /// List of assembly qualified names
    /// </summary>
    public IReadOnlyCollection<string> ReferencesNames { get; internal set; } = new List<string>();
}
