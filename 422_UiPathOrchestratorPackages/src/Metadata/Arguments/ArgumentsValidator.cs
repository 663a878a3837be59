/*
 * Checks argument values against their definitions by type, by required presence, or both, as the
 * mode flags select, and collects one error per failed check instead of stopping. Type checking
 * applies only when a definition's assembly-qualified type name names one of a fixed set of
 * primitive types. A matching value with another runtime type is converted through JSON, and the
 * converted value replaces the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UiPath.Orchestrator.Core.Validation;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Packages.Metadata.Arguments
{
    public class ArgumentsValidator : IArgumentsValidator
    {
        /// <summary>
        /// Only these types are ever checked; a definition of any other type passes the type check.
        /// </summary>
        private static readonly IEnumerable<Type> PrimitiveTypes = new List<Type>
        {
            typeof(bool),
            typeof(byte),
            typeof(sbyte),
            typeof(char),
            typeof(double),
            typeof(float),
            typeof(int),
            typeof(uint),
            typeof(long),
            typeof(ulong),
            typeof(short),
            typeof(ushort),
            typeof(string)
        };

        // Type names in argument definitions may still refer to mscorlib,
        // so that assembly name is accepted as well.
        private static readonly IEnumerable<string> AssemblyNames = new[] { "mscorlib" };

        public ValidationResult Validate(IEnumerable<ArgumentDefinition> definitions, IEnumerable<ArgumentValue> values, ArgumentValidationModes mode)
        {
            var result = ValidationResult.Success;
            if (definitions == null)
            {
                return result;
            }

            foreach (var definition in definitions)
            {
                // Names are compared with case-sensitive ordinal equality, and only the first
                // value with a given name counts; a missing value is null.
                var value = values?.FirstOrDefault(x => x.Name == definition.Name);
                if (mode.HasFlag(ArgumentValidationModes.Type) && !ValidateType(definition, value))
                {
                    result.AddError(Resource.ArgumentValidationTypeError, definition.Name, definition.Type);
                }

                if (mode.HasFlag(ArgumentValidationModes.Value) && !ValidateValue(definition, value))
                {
                    result.AddError(Resource.ArgumentValidationValueError, definition.Name);
                }
            }

            return result;
        }

        private static bool ValidateType(ArgumentDefinition definition, ArgumentValue value)
        {
            if (value == null)
            {
                return true;
            }

            var firstCommaIndex = definition.Type.IndexOf(',');
            if (firstCommaIndex <= 0 || firstCommaIndex == definition.Type.Length - 1)
            {
                return true;
            }

            var secondCommaIndex = definition.Type.IndexOf(',', firstCommaIndex + 1);
            if (secondCommaIndex == -1)
            {
                return true;
            }

            var definitionTypeFullName = definition.Type.Substring(0, firstCommaIndex).Trim();
            var definitionTypeAssemblyName = definition.Type.Substring(firstCommaIndex + 1, secondCommaIndex - firstCommaIndex - 1).Trim();

            // The assembly must equal the runtime's own assembly name for the type or be listed in
            // AssemblyNames.
            var type = PrimitiveTypes.FirstOrDefault(x => x.FullName == definitionTypeFullName
                                                               && (x.Assembly.GetName().Name == definitionTypeAssemblyName ||
                                                                   AssemblyNames.Contains(definitionTypeAssemblyName)));
            if (type == null || value?.Value == null)
            {
                return true;
            }

            if (type == value.Value.GetType())
            {
                return true;
            }

            try
            {
                // Round-trips the value's text to the target type, so the string "true" for
                // System.Boolean becomes the bool true and stays converted in the caller's list;
                // text that is not valid JSON for the type, such as abc, throws and fails the
                // check.
                value.Value = JsonConvert.DeserializeObject(value.Value.ToString(), type);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static bool ValidateValue(ArgumentDefinition definition, ArgumentValue value)
        {
            // Fails only for a required argument with no default whose value is missing or null.
            if (!definition.Required)
            {
                return true;
            }

            if (definition.HasDefault)
            {
                return true;
            }

            return value?.Value != null;
        }
    }
}
