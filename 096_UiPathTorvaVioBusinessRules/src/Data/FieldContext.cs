/*
 * Carries the field currently being checked (its id, value and value index) and passes every value
 * and table lookup to an inner data context, so a rule sees both the field under test and the rest
 * of the document. IFieldContext is the shape that rule executors receive.
 */
using UiPath.DocumentProcessing.Contracts.BusinessRules;

namespace UiPath.TorvaVio.BusinessRules.Data
{
    public class FieldContext : IFieldContext
    {
        public string FieldId { get; private set; }
        public FieldValue FieldValue { get; private set; }

        public int ValueIndex { get; private set; }

        private readonly IDataContext _dataContext;

        public FieldContext(IDataContext dataContext, string fieldId, FieldValue fieldValue, int valueIndex)
        {
            _dataContext = dataContext;
            FieldId = fieldId;
            FieldValue = fieldValue;
            ValueIndex = valueIndex;
        }

        public FieldValue[] GetValues(string name)
        {
            return _dataContext.GetValues(name);
        }

        public bool GetTable(string name, out ITableContext table)
        {
            return _dataContext.GetTable(name, out table);
        }
    }

    public interface IFieldContext: IDataContext
    {
        string FieldId { get; }
        FieldValue FieldValue { get; }
        int ValueIndex { get; }
    }
}
