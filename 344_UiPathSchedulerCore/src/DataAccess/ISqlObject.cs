/*
 * Names a database table by connection, schema and full name, plus an expression that yields new
 * ids.
 */
namespace UiPath.Scheduler.Core.DataAccess
{
    public interface ISqlObject
    {
        string ConnectionName { get; }

        string TableName { get; }

        string TableSchema { get; }

        string FullyQualifiedObjectName { get; }

        string NewIdExpression { get; }
    }
}
