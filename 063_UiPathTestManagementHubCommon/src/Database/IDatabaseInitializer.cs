namespace UiPath.TestManagementHub.Common.Database;

/// <summary>
/// Runs the relevant database migrations
/// </summary>
public interface IDatabaseInitializer
{
    /// <summary>
    /// Performs auto-migrations on appropriate database based on it's type
    /// </summary>
    void PerformAutomaticMigrations();
}
