namespace UiPath.IdentityServer.PartitionMove;

/// <summary>
/// Settings of the identity partition move, bound from the "WorkerAppSettings" section of
/// appsettings.Development.json. Table names are full names as "[schema].[table]".
/// </summary>
public class WorkerAppSettings
{
    /// <summary>Rows copied per batch and table.</summary>
    public int MaxRowsPerBatch { get; set; } = 1000;

    /// <summary>Tables that are neither copied nor cleaned.</summary>
    public List<string> ExcludedTables { get; set; } = new();

    /// <summary>Columns left out of the copy, per table.</summary>
    public Dictionary<string, List<string>> ExcludedColumns { get; set; } = new();

    /// <summary>The column that holds the organization's ID, per table.</summary>
    public Dictionary<string, string> PartitionIdColumns { get; set; } = new();
}
