namespace UiPath.Orchestrator.Setup.DatabaseMigration.Helpers
{
    public enum DatabaseState
    {
        Missing,
        Empty,
        NotEmpty,
    }
}
