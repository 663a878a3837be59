namespace UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;

/// <summary>
/// Scope names of the locks that the connector's background work takes.
/// </summary>
public static class SynchronizerNames
{
    public const string SapInitTables = "SapInitTables";
}
