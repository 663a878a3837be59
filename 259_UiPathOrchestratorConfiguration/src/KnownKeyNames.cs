namespace UiPath.Orchestrator.Configuration;

/// <summary>
/// The list of known keys we use for our configuration (part of Orchestrator only).
/// These keys should never change and should be used for accessing the settings. 
/// </summary>
public static class KnownKeyNames
{
    /// <summary>
    /// The DatabaseType
    /// </summary>
    public const string DatabaseType = nameof(DatabaseType);
}
