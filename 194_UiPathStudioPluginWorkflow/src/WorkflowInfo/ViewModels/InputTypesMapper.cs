/*
 * Maps a .NET type to the ordered list of input widget choices offered for it in the workflow
 * information view. The list starts with a default entry that has a localized description and no
 * widget. Next come the entries from the first matching branch of a fixed chain of type checks,
 * and the list always ends with a generic "Input" entry. A type that matches no branch gets only
 * those two entries, so every result has at least two items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.WorkflowInfo.ViewModels
{
    internal class InputTypesMapper
    {
        /// <summary>
        /// Expects a non-null type: a type that fails the equality checks is dereferenced by
        /// type.IsEnum and GetInterfaces.
        /// </summary>
        public IReadOnlyCollection<InputTypeViewModel> Generate(Type type)
        {
            var possibleTypes = new List<InputTypeViewModel>()
            {
                new InputTypeViewModel()
                {
                    Description = strings.WorkflowInformation_DefaultInputType
                },
            };

            // String is tested first because it implements IEnumerable<char> and would otherwise
            // end up in the Collection branch.
            if (type == typeof(string))
            {
                possibleTypes.Add(new InputTypeViewModel() { Description = "Text", Widget = "Text" });
                possibleTypes.Add(new InputTypeViewModel() { Description = "TextComposer", Widget = "TextComposer" });
                possibleTypes.Add(new InputTypeViewModel() { Description = "AutocompleteForExpression", Widget = "AutocompleteForExpression" });
            }
            else if (type == typeof(DateTime))
            {
                possibleTypes.Add(new InputTypeViewModel() { Description = "Datetime", Widget = "Datetime" });
                possibleTypes.Add(new InputTypeViewModel() { Description = "Time", Widget = "Time" });
            }
            else if (type == typeof(TimeSpan))
            {
                possibleTypes.Add(new InputTypeViewModel() { Description = "Timespan", Widget = "Timespan" });
            }
            else if (type == typeof(int)
                || type == typeof(double)
                || type == typeof(decimal)
                || type == typeof(double)
                || type == typeof(long)
                || type == typeof(short)
                || type == typeof(sbyte)
                || type == typeof(byte)
                || type == typeof(ulong)
                || type == typeof(ushort)
                || type == typeof(uint)
                || type == typeof(float))
            {
                possibleTypes.Add(new InputTypeViewModel() { Description = "Number", Widget = "Number" });
            }
            else if (type == typeof(bool?))
            {
                possibleTypes.Add(new InputTypeViewModel() { Description = "ConditionBuilder", Widget = "ConditionBuilder" });
                possibleTypes.Add(new InputTypeViewModel() { Description = "NullableBoolean", Widget = "NullableBoolean" });
            }
            else if (type == typeof(bool))
            {
                possibleTypes.Add(new InputTypeViewModel() { Description = "ConditionBuilder", Widget = "ConditionBuilder" });
            }
            else if (type.IsEnum
                && type.GetCustomAttributes<FlagsAttribute>().Any())
            {
                possibleTypes.Add(new InputTypeViewModel() { Description = "CheckboxGroup", Widget = "CheckboxGroup" });
            }
            else if (type.IsEnum)
            {
                possibleTypes.Add(new InputTypeViewModel() { Description = "Dropdown", Widget = "Dropdown" });
            }
            else if (type == typeof(string[]))
            {
                possibleTypes.Add(new InputTypeViewModel() { Description = "StringArray", Widget = "StringArray" });
            }
            else if (type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>)))
            {
                possibleTypes.Add(new InputTypeViewModel() { Description = "Dictionary", Widget = "Dictionary" });
            }
            else if (type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
            {
                possibleTypes.Add(new InputTypeViewModel() { Description = "Collection", Widget = "Collection" });
                possibleTypes.Add(new InputTypeViewModel() { Description = "Filter", Widget = "Filter" });
            }

            // Appended whatever branch was taken, so Input is always the last choice.
            possibleTypes.Add(new InputTypeViewModel() { Description = "Input", Widget = "Input" });
            return possibleTypes;
        }
    }
}
