namespace UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

/// <summary>
/// Database explorer options
/// </summary>
public class DatabaseExplorerOptions
{

    /// <summary>
    /// The SQL Server connection string.
    /// </summary>
    public string ConnectionString { get; set; }

    /// <summary>
    /// The target database schemas for which information is extracted
    /// </summary>
    public ISet<string> TargetSchemas { get; set; } = new HashSet<string>();

    /// <summary>
    /// The only tables that will be included in the result
    /// </summary>
    public ISet<string> TargetTables { get; set; } = new HashSet<string>();

    /// <summary>
    /// The tables that will be excluded from the result
    /// </summary>
    public ISet<string> ExcludedTables { get; set; } = new HashSet<string>();
}
