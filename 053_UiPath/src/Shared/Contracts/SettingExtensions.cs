/*
 * Converts the contract types into Studio settings API models. A setting becomes an editor
 * description chosen by its value type, and a section becomes a SettingsSection that holds only
 * its header fields.
 */
using System;
using UiPath.Studio.Activities.Api.Settings;

// ReSharper disable once CheckNamespace

namespace UiPath.Shared.Contracts
{
    internal static class SettingExtensions
      {
        public static SettingDescriptionBase ToEditor(this ISetting setting)
        {
            // The setting's runtime type must be generic, as Setting<T> is, because its first type
            // argument picks the editor.
            var type = setting.GetType().GenericTypeArguments[0];
            if (type.IsEnum)
            {
                // An enum setting becomes a selector whose values and default are the enum member
                // names as strings.
                return new SingleValueSelectorDescription
                {
                    Key = setting.Key,
                    Label = setting.Label,
                    DefaultValue = Enum.GetName(type, setting.DefaultValue),
                    Values = Enum.GetNames(type),
                    GetDisplayValue = s => s
                };
            }
            else
            {
                // Any other type gets a SingleValueEditorDescription<T> built through reflection,
                // and a property that is not found is skipped.
                var editorType = typeof(SingleValueEditorDescription<>).MakeGenericType(type);
                var editor = Activator.CreateInstance(editorType) as SettingDescriptionBase;
                editorType.GetProperty(nameof(SingleValueEditorDescription<int>.Key))?.SetValue(editor, setting.Key);
                editorType.GetProperty(nameof(SingleValueEditorDescription<int>.Label))?.SetValue(editor, setting.Label);
                editorType.GetProperty(nameof(SingleValueEditorDescription<int>.DefaultValue))?.SetValue(editor, setting.DefaultValue);
                return editor;
            }
        }

          public static SettingsSection ToSettingsSection(this IProjectSettingsSection section)
          {

              // Settings are not copied here, because PublishProjectSettings adds them to the
              // returned section.
              return new SettingsSection
              {
                  Key = section.Key,
                  Title = section.Title,
                  Description = section.Description,
                  IsExpanded = section.IsExpanded
              };
          }
      }
}
