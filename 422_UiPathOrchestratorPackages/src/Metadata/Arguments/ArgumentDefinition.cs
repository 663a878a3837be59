using System;
using System.Collections.Generic;

namespace UiPath.Orchestrator.Packages.Metadata.Arguments
{
    /// <summary>
    /// An argument as a project declares it: name, assembly-qualified type, whether it is required
    /// and whether it has a default.
    /// </summary>
    public class ArgumentDefinition
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public bool Required { get; set; }

        public bool HasDefault { get; set; }
    }

    /// <summary>
    /// A value given for an argument.
    /// </summary>
    public class ArgumentValue
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// Which checks a validation runs: the values' types, the required values, or both.
    /// </summary>
    [Flags]
    public enum ArgumentValidationModes
    {
        None = 0,
        Type = 1,
        Value = 2,
    }

    public interface IArgumentsHelper
    {
        IEnumerable<ArgumentDefinition> ExtractInputDefinitions(ArgumentMetadata metadata);

        IEnumerable<ArgumentDefinition> ExtractOutputDefinitions(ArgumentMetadata metadata);

        IEnumerable<ArgumentValue> ExtractValues(string input);

        string SerializeValues(IEnumerable<ArgumentValue> values);

        void ValidateValues(IEnumerable<ArgumentDefinition> definitions, IEnumerable<ArgumentValue> values, ArgumentValidationModes mode);

        IEnumerable<ArgumentValue> MergeValues(IEnumerable<ArgumentValue> values1, IEnumerable<ArgumentValue> values2);
    }
}
