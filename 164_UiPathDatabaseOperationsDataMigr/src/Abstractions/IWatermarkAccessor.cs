/*
 * Gets and sets a watermark value for each table, keyed by table name and typed as object.
 */
namespace UiPath.DatabaseOperations.DataMigration.Abstractions;

public interface IWatermarkAccessor
{
    Task SetTableWatermarkAsync(string tableName, object newValue);
    Task<object> GetTableWatermarkAsync(string tableName);
}
