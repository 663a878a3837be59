namespace UiPath.DatabaseOperations.DataMigration.Metadata
{
    /// <summary>
    /// One table of an export or an import and the number of its rows handled.
    /// </summary>
    public class TableMetadata
    {
        public string Schema { get; set; }

        public string TableName { get; set; }

        public int EntitiesCount { get; set; }

        public string GetTableFullName() => $"[{Schema}].[{TableName}]";
    }
}
