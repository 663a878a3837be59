namespace UiPath.Orchestrator.Setup.DatabaseMigration.Validation
{
    /// <summary>
    /// One finding of a database validation: its code and what was found.
    /// </summary>
    public class DatabaseValidationWarning
    {
        public string Code { get; set; }

        public object Details { get; set; }
    }
}
