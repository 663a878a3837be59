/*
 * Factory for Studio settings API objects: categories, sections, value editors, and single or
 * multiple value selectors, each filled from the given arguments. Every method is virtual, so a
 * derived factory can replace any of them.
 */
using System;
using System.Linq;
using UiPath.Studio.Activities.Api.Settings;

namespace UiPath.Shared.Contracts
{
    internal class SettingsFactory
    {
        /// <summary>
        /// Creates a top-level category, copying the key, the header and the optional description
        /// as given.
        /// </summary>
        internal virtual SettingsCategory CreateCategory(string key, string header, string description = null)
        {
            var cat = new SettingsCategory
            {
                Description = description,
                Header = header,
            };

            cat.Key = key;
            return cat;
        }

        internal virtual SettingsSection CreateCategorySection(string key, string title, string description = null, bool isExpanded = false)
        {
            var category = new SettingsSection
            {
                Title = title,
                Description = description,
                IsExpanded = isExpanded,
            };

            category.Key = key;

            return category;
        }

        internal virtual SettingDescriptionBase CreateSingleValueEditorDescription(
            string key, Type propertyType, object defaultValue = null, string label = null)
        {
            // An InArgument<T> property type is unwrapped to T, so InArgument<int> yields a
            // SingleValueEditorDescription<int>.
            if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(System.Activities.InArgument<>))
            {
                // InArgument<> has one type parameter, so Single always finds exactly one
                // argument.
                propertyType = propertyType.GetGenericArguments().Single();
            }

            var editorType = typeof(SingleValueEditorDescription<>).MakeGenericType(propertyType);
            // The editor's type is known only at runtime, so it is created and filled by
            // reflection; Description is not set here.
            var editor = Activator.CreateInstance(editorType) as SettingDescriptionBase;
            editorType.GetProperty(nameof(SingleValueEditorDescription<string>.Key)).SetValue(editor, key);
            editorType.GetProperty(nameof(SingleValueEditorDescription<string>.DefaultValue)).SetValue(editor, defaultValue);
            editorType.GetProperty(nameof(SingleValueEditorDescription<string>.Label)).SetValue(editor, label);
            return editor;
        }

        internal virtual SingleValueSelectorDescription CreateValueSelectorDescription(
            string key, string[] values, string defaultValue = null, string label = null)
        {
            // Description is left unset, as in every builder here except
            // CreateValueEditorDescription.
            return new SingleValueSelectorDescription
            {
                Key = key,
                Label = label,
                DefaultValue = defaultValue,
                Values = values,
            };
        }

        internal virtual MultipleValuesSelectorDescription CreateMultipleValuesSelectorDescription(
            string key, string[] values, string[] defaultValues = null, string label = null)
        {
            // Builds the selector for multiple choices; defaultValues may be null.
            return new MultipleValuesSelectorDescription
            {
                Key = key,
                Label = label,
                DefaultValues = defaultValues,
                Values = values,
            };
        }

        /// <summary>
        /// Typed counterpart of CreateSingleValueEditorDescription that needs no reflection and
        /// does not unwrap InArgument, but does set Description.
        /// </summary>
        internal virtual SingleValueEditorDescription<T> CreateValueEditorDescription<T>(string key, T defaultValue = default(T), string label = null, string description = null)
        {
            return new SingleValueEditorDescription<T>
            {
                Key = key,
                Label = label,
                DefaultValue = defaultValue,
                Description = description,
            };
        }
    }
}
