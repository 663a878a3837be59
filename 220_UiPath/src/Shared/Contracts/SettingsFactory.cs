/*
 * Builds settings-page descriptors: categories, sections, and single-value editors or selectors,
 * each filled from the given arguments. Every method is virtual, so a subclass can replace any of
 * them. The non-generic editor method resolves its descriptor type at run time through reflection.
 * The generic one fixes the type at compile time.
 */
using System;
using System.Activities;
using System.Linq;
using UiPath.Studio.Activities.Api.Settings;

namespace UiPath.Shared.Contracts
{
    internal class SettingsFactory
    {
        internal virtual SettingsCategory CreateCategory(string key, string header, string description = null)
        {
            return new SettingsCategory
            {
                Description = description,
                Header = header,
                Key = key
            };
        }

        internal virtual SettingsSection CreateCategorySection(string key, string title, string description = null, bool isExpanded = false)
        {
            return new SettingsSection
            {
                Key = key,
                Title = title,
                Description = description,
                IsExpanded = isExpanded
            };
        }


        /// <summary>
        /// Serves callers that know the value type only as a Type. For example,
        /// InArgument&lt;string&gt; is unwrapped to string, giving
        /// SingleValueEditorDescription&lt;string&gt;, whose Key, DefaultValue and Label are then
        /// set by name through reflection.
        /// </summary>
        internal virtual SettingDescriptionBase CreateSingleValueEditorDescription(string key, Type propertyType, object defaultValue = null, string label = null)
        {
            // Only InArgument<> is unwrapped; any other type, generic or not, such as
            // OutArgument<int>, is used as the descriptor's type argument unchanged.
            if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(InArgument<>))
            {
                propertyType = propertyType.GetGenericArguments().Single();
            }
            Type specialArgType = typeof(SingleValueEditorDescription<>).MakeGenericType(propertyType);
            var specialInstance = Activator.CreateInstance(specialArgType) as SettingDescriptionBase;
            specialArgType.GetProperty("Key").SetValue(specialInstance, key);
            // The default value must be assignable to the resolved value type, otherwise SetValue
            // throws.
            specialArgType.GetProperty("DefaultValue").SetValue(specialInstance, defaultValue);
            specialArgType.GetProperty("Label").SetValue(specialInstance, label);

            return specialInstance;
        }

        internal virtual SingleValueSelectorDescription CreateValueSelectorDescription(string key, string[] values, string defaultValue = null, string label = null)
        {
            return new SingleValueSelectorDescription
            {
                Key = key,
                Label = label,
                DefaultValue = defaultValue,
                Values = values
            };
        }

        internal virtual SingleValueEditorDescription<T> CreateValueEditorDescription<T>(string key, T defaultValue = default(T), string label = null)
        {
            return new SingleValueEditorDescription<T>()
            {
                Key = key,
                Label = label,
                DefaultValue = defaultValue
            };
        }
    }
}
