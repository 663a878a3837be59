/*
 * Holds the operator data source for one criterion and the value settings for each operator. A
 * null or unknown operator gets the first stored settings; if none are stored, First throws.
 */
using System.Collections.Generic;
using System.Linq;

namespace System.Activities.DesignViewModels
{
    internal class OperatorSettings
    {
        internal IDataSource OperatorDataSource { get; set; }

        public ValueSettings GetValues(object op)
        {
            if (op == null || !this.ValueTypes.ContainsKey(op))
            {
                return this.ValueTypes.Values.First();
            }

            return this.ValueTypes[op];
        }

        internal Dictionary<object, ValueSettings> ValueTypes { get; set; } = new Dictionary<object, ValueSettings>();
    }
}
