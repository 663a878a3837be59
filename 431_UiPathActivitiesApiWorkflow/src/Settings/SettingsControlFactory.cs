/*
 * Builds a settings editor control from a setting description by trying typed factory methods in a
 * fixed order. Each factory returns null unless the description is its exact type and it can build
 * a control. The first editor produced wins and gets the setting's design-time and package-reload
 * flags. Each factory builds a control through ControlsFactory and wraps it with key, label and
 * description through SettingsFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Api.Workflow.Interfaces;
using UiPath.Shared;
using UiPath.Studio.Activities.Api.Settings;
using UiPath.Studio.Api.Shared.Controls;
using UiPath.Studio.Api.Shared.Settings;

namespace UiPath.Activities.Api.Workflow.Settings
{
    public class SettingsControlFactory : IWorkflowDesignSettingControlFactory
    {
        /// <summary>
        /// Returns false when no factory handles the setting or when a factory throws. The
        /// exception is traced, not rethrown.
        /// </summary>
        public bool TryCreateSettingControl(SettingDescriptionBase setting, out SettingsEditorControl editor)
        {
            editor = null;

            try
            {
                foreach (var creationMethod in EnumerateControlFactories())
                {
                    editor = creationMethod(setting);

                    if (editor != null)
                    {
                        // These flags are copied here once, after creation, so none of the
                        // individual factories needs to set them.
                        editor.IsDesignTime = setting.IsDesignTime;
                        editor.RequiresPackageReload = setting.RequiresPackageReload;

                        return true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.Trace("TryCreateSettingControl " + setting.GetType());
            }

            return false;
        }

        private SettingsEditorControl CreateBoolSetting(SettingDescriptionBase genericSetting)
        {
            if (!(genericSetting is SingleValueEditorDescription<bool> setting))
            {
                return null;
            }

            var control = _controlsFactory.CreateToggle(setting.DefaultValue,
                                                        setting.GetDisplayValue);

            control.IsReadOnly = genericSetting.IsReadOnly;

            return CreateEditor(setting, control);
        }

        /// <summary>
        /// A null control yields a null editor, which tells the loop in TryCreateSettingControl to
        /// try the next factory.
        /// </summary>
        private SettingsEditorControl CreateEditor(SettingDescriptionBase setting, ControlDescriptionBase control)
        {
            if (control != null)
            {
                return _settingsFactory.CreateSettingsControl(setting.Key,
                                                   setting.Label,
                                                   control,
                                                   setting.Description);
            }


            return null;
        }

        private SettingsEditorControl CreateMultipleItemsSelector(SettingDescriptionBase genericSetting)
        {
            if (!(genericSetting is MultipleValuesSelectorDescription setting))
            {
                return null;
            }

            ComboBoxDescription control = null;
            // With null Values no combo box is made. The editor is then null and this factory
            // reports no match.
            if (setting.Values != null)
            {
                // Default values ["a", "b"] become "a|b", which ComboBoxDescriptionWrapper splits
                // back using the same separator.
                control = _controlsFactory.CreateComboBox(setting.Values.ToList().AsReadOnly(),
                                                          setting.DefaultValues is var defaultValues && defaultValues != null ? string.Join('|'.ToString(), defaultValues) : null,
                                                          setting.GetDisplayValue);
                control.AllowMultipleSelection = true;
                control.IsReadOnly = setting.IsReadOnly;
            }

            return CreateEditor(setting, control);
        }

        /// <summary>
        /// T is fixed by the caller, so a SingleValueEditorDescription&lt;long&gt; matches neither
        /// the int nor the double instance.
        /// </summary>
        private SettingsEditorControl CreateNumericSetting<T>(SettingDescriptionBase description) where T : struct, IComparable, IFormattable, IConvertible, IComparable<T>, IEquatable<T>
        {
            if (!(description is SingleValueEditorDescription<T> setting))
            {
                return null;
            }

            var control = _controlsFactory.CreateNumericBox<T>(setting.DefaultValue, validate: setting.Validate);

            control.IsReadOnly = setting.IsReadOnly;

            return CreateEditor(setting, control);
        }

        private SettingsEditorControl CreateSingleItemSelector(SettingDescriptionBase genericSetting)
        {
            if (!(genericSetting is SingleValueSelectorDescription setting))
            {
                return null;
            }

            // Null or empty Values gives no control, so the setting falls through to the remaining
            // factories.
            var control = setting.Values is { Length: > 0 }
                ? _controlsFactory.CreateComboBox(setting.Values.ToList().AsReadOnly(),
                                                  setting.DefaultValue,
                                                  setting.GetDisplayValue)
                : null;

            if (control != null)
            {
                // |= keeps the combo box read-only if the controls factory already marked it so,
                // and only adds the setting's flag.
                control.IsReadOnly |= setting.IsReadOnly;
            }

            return CreateEditor(setting, control);
        }

        private SettingsEditorControl CreateStringSetting(SettingDescriptionBase genericSetting)
        {
            if (!(genericSetting is SingleValueEditorDescription<string> setting))
            {
                return null;
            }

            var control = _controlsFactory.CreateTextBox(setting.DefaultValue, setting.Validate, isReadOnly: setting.IsReadOnly);

            return CreateEditor(setting, control);
        }

        /// <summary>
        /// The first factory that returns an editor wins, so a description that several factories
        /// accept is handled by the one listed earliest.
        /// </summary>
        private IEnumerable<Func<SettingDescriptionBase, SettingsEditorControl>> EnumerateControlFactories()
        {
            yield return CreateMultipleItemsSelector;
            yield return CreateSingleItemSelector;
            yield return CreateBoolSetting;
            yield return CreateStringSetting;
            yield return CreateNumericSetting<int>;
            yield return CreateNumericSetting<double>;
        }

        private readonly ControlsFactory _controlsFactory = new ControlsFactory();
        private readonly SettingsFactory _settingsFactory = new SettingsFactory();
    }
}
