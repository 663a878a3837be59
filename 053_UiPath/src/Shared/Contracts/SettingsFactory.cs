using System;
using System.Activities;
using System.Linq;
using UiPath.Studio.Activities.Api.Settings;

namespace UiPath.Shared.Contracts
{
    /// <summary>
    /// Factory for setting models
    /// </summary>
    internal class SettingsFactory
    {
        /// <summary>
        /// Creates settings category model
        /// </summary>
        /// <param name="key">Unique ID</param>
        /// <param name="header">Header</param>
        /// <param name="description">Description</param>
        /// <returns><see cref="SettingsCategory"/></returns>
        internal virtual SettingsCategory CreateCategory(string key, string header, string description = null)
        {
            return new SettingsCategory
            {
                Key = key,
                Header = header,
                Description = description,
            };
        }

        /// <summary>
        /// Creates settings category model
        /// </summary>
        /// <param name="key">Unique ID</param>
        /// <param name="title">Title (HTML allowed)</param>
        /// <param name="description">Description</param>
        /// <param name="isExpanded">Whether section is expanded by default</param>
        /// <param name="isRootSection">Whether the section stands at the category's top level</param>
        /// <returns><see cref="SettingsSection"/></returns>
        internal virtual SettingsSection CreateCategorySection(string key, string title, string description = null, bool isExpanded = false, bool isRootSection = false)
        {
            return new SettingsSection
            {
                Key = key,
                Title = title,
                Description = description,
                IsExpanded = isExpanded,
                IsRootSection = isRootSection,
            };
        }

        /// <summary>
        /// Creates value editor specialised for property
        /// </summary>
        /// <remarks>
        /// <para>
        /// Returned object is a concrete type of <see cref="SingleValueEditorDescription{TPropertyType}"/> with TPropertyType
        /// specializaed for the provided type.
        /// </para>
        /// <para>
        /// For example, if propertyType is Int32 then the return difect type is SingleValueEditorDescription&lt;Int32&gt; and its
        /// <see cref="SingleValueEditorDescription{TPropertyType}.DefaultValue"/> is of type Int32
        /// </para>
        /// </remarks>
        /// <param name="key">Unique ID</param>
        /// <param name="propertyType">Must be Type of Enum (returns <see cref="SingleValueEditorDescription{String}"/> containing Enum value names as values) or any other supported by <see cref="ValueEditorRegistry"/></param>
        /// <param name="defaultValue">Default value (has priority over propertyType's default value</param>
        /// <param name="label">Label (optional)</param>
        /// <returns><see cref="SettingDescriptionBase"/> implementation</returns>
        internal virtual SettingDescriptionBase CreateSingleValueEditorDescription(string key, Type propertyType, object defaultValue = null, string label = null)
        {
            // An InArgument<T> property is edited as its inner T, so InArgument<int> yields an
            // Int32 editor.
            if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(InArgument<>))
            {
                propertyType = propertyType.GetGenericArguments().Single();
            }

            // Unlike SettingExtensions.ToEditor, enums are not mapped to a selector here; the
            // editor type is closed over propertyType as given.
            var editorType = typeof(SingleValueEditorDescription<>).MakeGenericType(propertyType);
            var editor = Activator.CreateInstance(editorType) as SettingDescriptionBase;

            // GetProperty is not null-checked here, so each of these properties must exist on the
            // closed editor type.
            editorType.GetProperty(nameof(SingleValueEditorDescription<int>.Key)).SetValue(editor, key);
            // A null default is stored as passed; for a value-type editor, reflection converts
            // null to that type's default.
            editorType.GetProperty(nameof(SingleValueEditorDescription<int>.DefaultValue)).SetValue(editor, defaultValue);
            editorType.GetProperty(nameof(SingleValueEditorDescription<int>.Label)).SetValue(editor, label);

            return editor;
        }

        /// <summary>
        /// Creates setting to select one of predefined values
        /// </summary>
        /// <param name="key">Unique ID</param>
        /// <param name="values">Options</param>
        /// <param name="defaultValue">Default value</param>
        /// <param name="label">Label (Optional)</param>
        /// <returns><see cref="SingleValueSelectorDescription"/></returns>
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
        /// Creates typed model for setting
        /// </summary>
        /// <param name="key">Unique ID</param>
        /// <param name="defaultValue">Default value for the setting</param>
        /// <param name="label">Label (Optional)</param>
        /// <typeparam name="T">Type of setting</typeparam>
        /// <returns><see cref="SingleValueEditorDescription{T}" /></returns>
        internal virtual SingleValueEditorDescription<T> CreateValueEditorDescription<T>(string key, T defaultValue = default, string label = null)
        {
            return new SingleValueEditorDescription<T>
            {
                Key = key,
                Label = label,
                DefaultValue = defaultValue
            };
        }
    }
}
