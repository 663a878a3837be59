/*
 * Looks up default values for named variables and arguments held in two dictionaries, checking
 * variables before arguments. A name found in neither is registered on the spot as a string
 * variable whose default is "*", and the lookup reports success. That new entry then appears in
 * Variables.
 */
using System.Collections.Generic;
using System.Activities;
using UiPath.MobileAutomation.Contracts;
using UiPath.Shared.Activities.Design.Extensions;

namespace UiPath.MobileAutomation.Activities.Design
{
    internal class DetachedVariablesProvider : IVariablesProvider
    {
        private const string DefaultVariableValue = "*";

        public IEnumerable<DynamicActivityProperty> Arguments => _arguments.Values;

        public IEnumerable<Variable> Variables => _variables.Values;

        private readonly Dictionary<string, DynamicActivityProperty> _arguments = new Dictionary<string, DynamicActivityProperty>();
        private readonly Dictionary<string, Variable> _variables = new Dictionary<string, Variable>();

        public bool TryGetDefaultVariableValueAsObject(string variableName, out object value)
        {
            if (_variables.TryGetValue(variableName, out var variable))
            {
                return variable.TryGetDefaultValue(out value);
            }

            if (_arguments.TryGetValue(variableName, out var argument))
            {
                return argument.TryGetDefaultValue(out value);
            }

            // always return a value, in order to disable unknown selector validation for any variable
            var detachedVariable = new Variable<string>(variableName, DefaultVariableValue);
            // Storing the new variable means a later lookup of the same name takes the first
            // branch and reads "*" back through TryGetDefaultValue. The indexer assignment
            // overwrites rather than throwing, so a name can never be added twice.
            _variables[variableName] = detachedVariable;
            value = DefaultVariableValue;
            return true;
        }
    }
}
