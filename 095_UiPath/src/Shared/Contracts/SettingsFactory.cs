/*
 * Builds Studio settings categories, sections and editor or selector descriptions from plain
 * values. Every method is virtual, so a subclass can replace how each object is created.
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
                Key = key,
                Header = header,
                Description = description
            };
        }

        internal virtual SettingsSection CreateCategorySection(string key, string title, string description = null, bool isExpanded = false)
        {
            return new SettingsSection()
            {
                Key = key,
                Title = title,
                Description = description,
                IsExpanded = isExpanded
            };
        }

        internal virtual SettingDescriptionBase CreateSingleValueEditorDescription(string key, Type propertyType, object defaultValue = null, string label = null)
        {
            // An InArgument<T> type is unwrapped to T, so InArgument<string> produces a
            // SingleValueEditorDescription<string>.
            if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(InArgument<>))
            {
                // Single succeeds here because InArgument<> has exactly one type argument.
                propertyType = propertyType.GetGenericArguments().Single();
            }

            // The closed editor type is known only at run time, so it is created with Activator
            // and filled in by reflection.
            var type = typeof(SingleValueEditorDescription<>).MakeGenericType(propertyType);

            var sd = Activator.CreateInstance(type) as SettingDescriptionBase;

            // Unlike SettingExtensions.ToEditor, these lookups have no null check, so a missing
            // property throws.
            type.GetProperty("Key").SetValue(sd, key);
            // The default value must fit the unwrapped property type, or SetValue throws.
            type.GetProperty("DefaultValue").SetValue(sd, defaultValue);
            type.GetProperty("Label").SetValue(sd, label);

            return sd;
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

        /// <summary>
        /// The generic overload sets the same properties without reflection when T is known at
        /// compile time.
        /// </summary>
        internal virtual SingleValueEditorDescription<T> CreateValueEditorDescription<T>(string key, T defaultValue = default, string label = null)
        {
            return new SingleValueEditorDescription<T>
            {
                Key = key,
                Label = label,
                DefaultValue = defaultValue,
            };
        }
    }
}
