/*
 * The result that FieldsConverter builds: simple entries map a name to an array of values, and
 * table entries map a name to Item rows. Both dictionaries are set once, in the constructor.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.DocumentUnderstanding.ML.DataModels
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Used for deserialization")]
    internal class Fields
    {
        public IDictionary<string, Field[]> SimpleFields { get; }
        public IDictionary<string, IEnumerable<Item>> TableFields { get; }

        public Fields(IDictionary<string, Field[]> simpleFields,
            IDictionary<string, IEnumerable<Item>> tableFields)
        {
            SimpleFields = simpleFields;
            TableFields = tableFields;
        }
    }
}
