/*
 * Reads and stores one watermark value per table, keyed by table name and typed as object.
 */
using System.Threading.Tasks;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Abstractions
{
    public interface IWatermarkAccessor
    {
        Task<object> GetTableWatermarkAsync(string tableName);
        Task SetTableWatermarkAsync(string tableName, object newValue);
    }
}
