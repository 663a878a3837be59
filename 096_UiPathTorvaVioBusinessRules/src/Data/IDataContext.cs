/*
 * Lookup contracts: field values by id, and tables read row by row, where each row is itself a
 * data context.
 */
using UiPath.DocumentProcessing.Contracts.BusinessRules;

namespace UiPath.TorvaVio.BusinessRules.Data
{
    public interface IDataContext
    {
        FieldValue[] GetValues(string fieldId);
        bool GetTable(string fieldId, out ITableContext table);
    }

    public interface ITableContext
    {
        int Count { get; }
        IDataContext GetRow(int index);
    }
}
