/*
 * Builds Studio settings objects (categories, sections, selectors and value editors) by creating
 * each one and copying the given key, text and default onto it. Every creator is internal virtual,
 * so a subclass can replace any of them. CreateSingleValueEditorDescription chooses the value type
 * at run time through reflection, first unwrapping an InArgument of T to its T.
 */
using System;
using System.Linq;
using UiPath.Studio.Activities.Api.Settings;

namespace UiPath.Testing.Activities.Design
{
    internal class SettingsFactory
    {
        internal virtual SettingsCategory CreateCategory(string key, string header, string description = null)
        {
            var category = new SettingsCategory
            {
                Description = description,
                Header = header
            };
            category.Key = key;

            return category;
        }

        internal virtual SettingsSection CreateCategorySection(
            string key,
            string title,
            string description = null,
            bool isExpanded = false)
        {
            var categorySection = new SettingsSection();
            
            categorySection.Key = key;
            categorySection.Title = title;
            categorySection.Description = description;
            // Because isExpanded defaults to false, a section starts collapsed unless the caller
            // passes true.
            categorySection.IsExpanded = isExpanded;

            return categorySection;
        }

        internal virtual SettingDescriptionBase CreateSingleValueEditorDescription(
            string key,
            Type propertyType,
            object defaultValue = null,
            string label = null)
        {
            // An InArgument is unwrapped to its type argument: for InArgument<int> the result is
            // SingleValueEditorDescription<int>. Any other type is used as given, and a null
            // propertyType throws here.
            if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(System.Activities.InArgument<>))
            {
                // Single succeeds because InArgument has exactly one type argument.
                propertyType = propertyType.GetGenericArguments().Single();
            }

            Type settingDescriptionType = typeof(SingleValueEditorDescription<>).MakeGenericType(propertyType);

            // The closed type is only known at run time, so its properties are found and set by
            // name through reflection rather than directly.
            var obj = Activator.CreateInstance(settingDescriptionType) as SettingDescriptionBase;
            settingDescriptionType.GetProperty(nameof(SettingsElement.Key)).SetValue(obj, key);
            // The nameof on the object instantiation only supplies the text "DefaultValue";
            // GetProperty then finds that property on the actual closed type.
            settingDescriptionType.GetProperty(nameof(SingleValueEditorDescription<object>.DefaultValue)).SetValue(obj, defaultValue);
            settingDescriptionType.GetProperty(nameof(SettingDescriptionBase.Label)).SetValue(obj, label);
            return obj;
        }

        internal virtual SingleValueSelectorDescription CreateValueSelectorDescription(
            string key,
            string[] values,
            string defaultValue = null,
            string label = null)
        {
            var valueEditorDescription = new SingleValueSelectorDescription();
            
            valueEditorDescription.Key = key;
            valueEditorDescription.Label = label;
            valueEditorDescription.DefaultValue = defaultValue;
            // Values holds the choices, and DefaultValue is stored as given without being checked
            // against them.
            valueEditorDescription.Values = values;

            return valueEditorDescription;
        }


        internal virtual SingleValueEditorDescription<T> CreateValueEditorDescription<T>(
            string key,
            T defaultValue = default,
            string label = null)
        {
            // Here T is fixed at compile time, so the properties are set directly without
            // reflection.
            var valueEditorDescription = new SingleValueEditorDescription<T>();

            valueEditorDescription.Key = key;
            valueEditorDescription.Label = label;
            valueEditorDescription.DefaultValue = defaultValue;

            return valueEditorDescription;
        }
    }
}
