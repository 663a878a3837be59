using System;
using System.Activities;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;
using UiPath.Form.ActivityLibrary.Interface;
using UiPath.Form.ActivityLibrary.Utilities;

namespace UiPath.Form.ActivityLibrary.LibraryHelper
{
    /// <summary>
    /// Reads the form's input values from the activity's In and InOut arguments, the dropdown and
    /// select-box lists from the arguments named with their suffixes, and writes the submitted data
    /// back into Out and InOut arguments, converted to each argument's type.
    /// </summary>
    public class FormLibraryDataHelper : IFormLibraryDataHelper
    {
        public Dictionary<string, object> ReadValueFromActivityArgs(Dictionary<string, Argument> fieldsCollection, ActivityContext context)
        {
            var values = new Dictionary<string, object>();
            foreach (var field in fieldsCollection ?? new Dictionary<string, Argument>())
            {
                if (field.Value is InArgument || field.Value is InOutArgument)
                {
                    values[field.Key] = field.Value.Get(context);
                }
            }
            return values;
        }

        public Dictionary<string, object> ReadValueFromActivityArgsForDropdown(Dictionary<string, Argument> fieldsCollection, ActivityContext context)
        {
            var lists = new Dictionary<string, object>();
            foreach (var field in fieldsCollection ?? new Dictionary<string, Argument>())
            {
                if (!(field.Value is InArgument || field.Value is InOutArgument))
                {
                    continue;
                }
                var type = field.Value.ArgumentType;
                foreach (var suffix in new[] { Constants.DropdownListSuffix, Constants.SelectBoxesSuffix })
                {
                    if (field.Key.EndsWith(suffix) && (Utils.IsAllowedDropdownType(type) || Utils.IsAllowedChildDropdownType(type)))
                    {
                        lists[field.Key.Substring(0, field.Key.LastIndexOf(suffix))] = field.Value.Get(context);
                    }
                }
            }
            return lists;
        }

        public void SetArgumentValue(KeyValuePair<string, Argument> field, ActivityContext context, Dictionary<string, object> dataJsonDict)
        {
            if (dataJsonDict == null || !dataJsonDict.TryGetValue(field.Key, out var value))
            {
                return;
            }
            field.Value.Set(context, ConvertTo(value, field.Value.ArgumentType));
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is JToken token)
            {
                return token.Type == JTokenType.Null ? null : token.ToObject(type);
            }
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target) && !target.IsEnum)
            {
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            return JToken.FromObject(value).ToObject(type);
        }
    }
}
