using System;
using UiPath.MobileAutomation.Enums;

namespace UiPath.MobileAutomation.Models
{
    /// <summary>
    /// A workflow variable or argument as the designer shows it: name, type, default value, and whether it
    /// was added in this editing session. A rename or a new default gives a new copy.
    /// </summary>
    internal class VariableInfo
    {
        public VariableInfo(string name, Type type, VariableType variableType, object defaultValue = null, bool isNew = false)
        {
            Name = name;
            Type = type;
            VariableType = variableType;
            DefaultValue = defaultValue;
            IsNew = isNew;
        }

        public string Name { get; }

        public Type Type { get; }

        public VariableType VariableType { get; }

        public object DefaultValue { get; }

        public bool IsNew { get; }

        public VariableInfo SetVariableName(string name) => new VariableInfo(name, Type, VariableType, DefaultValue, IsNew);

        public VariableInfo SetDefaultValue(object defaultValue) => new VariableInfo(Name, Type, VariableType, defaultValue, IsNew);
    }
}
