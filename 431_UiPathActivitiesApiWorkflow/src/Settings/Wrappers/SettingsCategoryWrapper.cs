/*
 * Copies a settings category's header, description, hidden flag and key into a serializable
 * wrapper. It also holds that category's top-level editors and sections in separate lists.
 * EnumerateSettingsControls flattens both into one read-only collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Api.Shared.Settings.Interfaces;

namespace UiPath.Activities.Api.Workflow.Settings.Wrappers
{
    [Serializable]
    public class SettingsCategoryWrapper : SettingsControlBaseWrapper, ISettingsCategoryDescription
    {
        private List<ISettingsEditorControl> _topLevelSettings = new List<ISettingsEditorControl>();
        private List<ISettingsSection> _sections = new List<ISettingsSection>();

        /// <summary>
        /// The base call copies the shared flags. The category fields are set only when the control
        /// really is a SettingsCategory.
        /// </summary>
        public override void InitFrom(Studio.Activities.Api.Settings.SettingsControlBase control)
        {
            base.InitFrom(control);

            if (control is Studio.Activities.Api.Settings.SettingsCategory category)
            {
                Description = category.Description;
                Header = category.Header;
                IsHidden = category.IsHidden;
                Key = category.Key;
            }
        }

        public string Description { get; set; }

        public string Header { get; set; }

        public bool IsHidden { get; set; }

        public IReadOnlyCollection<ISettingsEditorControl> TopLevelSettings
        {
            get => _topLevelSettings.AsReadOnly();
            // The setter copies into a new list, so later changes to the source collection do not
            // reach this wrapper. A null value throws from the List constructor.
            set => _topLevelSettings = new List<ISettingsEditorControl>(value);
        }

        public IReadOnlyCollection<ISettingsSection> Sections
        {
            get => _sections.AsReadOnly();
            set => _sections = new List<ISettingsSection>(value);
        }

        public void AddEditorControl(ISettingsEditorControl editor)
        {
            _topLevelSettings.Add(editor);
        }

        public void AddSection(ISettingsSection section)
        {
            _sections.Add(section);
        }

        public IReadOnlyCollection<ISettingsEditorControl> EnumerateSettingsControls()
        {
            // Section settings come before top-level settings. Union removes editors that are
            // equal under default equality.
            return Sections.SelectMany(s => s.Settings).Union(TopLevelSettings).ToList().AsReadOnly();
        }
    }
}
