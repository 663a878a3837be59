/*
 * Copies a settings section's key, description, title and expanded state into a serializable
 * wrapper. It also keeps the section's editors, which the category wrapper reads when flattening
 * its settings.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Api.Shared.Settings.Interfaces;

namespace UiPath.Activities.Api.Workflow.Settings.Wrappers
{
    [Serializable]
    public class SettingsSectionWrapper : SettingsControlBaseWrapper, ISettingsSection
    {
        private List<ISettingsEditorControl> _controls = new List<ISettingsEditorControl>();

        public override void InitFrom(Studio.Activities.Api.Settings.SettingsControlBase control)
        {
            // The base call copies the design-time and reload flags. The section fields are copied
            // only for a real SettingsSection.
            base.InitFrom(control);

            if (control is Studio.Activities.Api.Settings.SettingsSection section)
            {
                Key = section.Key;
                Description = section.Description;
                Title = section.Title;
                IsExpanded = section.IsExpanded;
            }
        }

        public string Description { get; set; }

        public bool IsExpanded { get; set; }

        public string Title { get; set; }

        public IReadOnlyCollection<ISettingsEditorControl> Settings
        {
            get => _controls.AsReadOnly();
            // The incoming collection is copied, so the wrapper owns its list. A null value throws
            // from the List constructor.
            set => _controls = new List<ISettingsEditorControl>(value);
        }

        public void AddSetting(ISettingsEditorControl setting)
        {
            _controls.Add(setting);
        }
    }
}
