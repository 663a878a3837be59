namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// Kind of an orchestrator folder.
/// </summary>
public enum FolderType
{
    Standard,
    Personal,
    Virtual,
    Solution,
    DebugSolution
}
