namespace UiPath.Scheduler.Core.DataAccess
{
    /// <summary>
    /// A table of the store, named by table and schema.
    /// </summary>
    public class SqlObject : ISqlObject
    {
        public SqlObject(string tableName, string tableSchema = "dbo", string connectionName = null, string newIdExpression = null)
        {
            TableName = tableName;
            TableSchema = tableSchema;
            ConnectionName = connectionName;
            NewIdExpression = newIdExpression;
        }

        public string ConnectionName { get; }

        public string TableName { get; }

        public string TableSchema { get; }

        public string FullyQualifiedObjectName => string.IsNullOrEmpty(TableSchema) ? $"[{TableName}]" : $"[{TableSchema}].[{TableName}]";

        /// <summary>
        /// Null lets the stores make new ids in process.
        /// </summary>
        public string NewIdExpression { get; }
    }
}
