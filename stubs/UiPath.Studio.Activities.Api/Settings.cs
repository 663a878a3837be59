// Stand-in for the activities API package: the setting descriptions that packages publish, the
// settings controls the studio shows for them, and the interfaces of their serializable copies.
using System;
using System.Collections.Generic;
using UiPath.Studio.Api.Controls.Base;
using UiPath.Studio.Api.Shared.Controls.Interfaces.Base;

namespace UiPath.Studio.Activities.Api.Settings
{
    /// <summary>
    /// The open project's settings: reads their values by key; a package adds its category, the sections
    /// in it and the editors in each section, which the studio shows in the project settings.
    /// </summary>
    public interface IDesignSettingsService : IActivitiesSettingsService
    {
        bool TryGetValue<T>(string key, out T value);
    }

    /// <summary>Where a package adds its settings: a category, the sections in it and the editors in each section.</summary>
    public interface IActivitiesSettingsService
    {
        void AddCategory(SettingsCategory category);

        void AddSection(SettingsCategory category, SettingsSection section);

        void AddSetting(SettingsSection section, SettingDescriptionBase setting);
    }

    /// <summary>A settings element, found by its key.</summary>
    public abstract class SettingsElement
    {
        public string Key { get; set; }
    }

    public abstract class SettingDescriptionBase : SettingsElement
    {

        public string Label { get; set; }

        public string Description { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsDesignTime { get; set; }

        public bool RequiresPackageReload { get; set; }
    }

    /// <summary>A setting edited as one value of type T.</summary>
    public class SingleValueEditorDescription<T> : SettingDescriptionBase
    {
        public T DefaultValue { get; set; }

        /// <summary>Returns an error message for an invalid value, null for a valid one.</summary>
        public Func<T, string> Validate { get; set; }

        public Func<T, string> GetDisplayValue { get; set; }
    }

    /// <summary>A setting whose value is one of Values.</summary>
    public class SingleValueSelectorDescription : SettingDescriptionBase
    {
        public string[] Values { get; set; }

        public string DefaultValue { get; set; }

        public Func<string, string> GetDisplayValue { get; set; }
    }

    /// <summary>A setting whose value is any subset of Values.</summary>
    public class MultipleValuesSelectorDescription : SettingDescriptionBase
    {
        public string[] Values { get; set; }

        public string[] DefaultValues { get; set; }

        public Func<string, string> GetDisplayValue { get; set; }
    }

    public abstract class SettingsControlBase : SettingsElement
    {

        public bool IsDesignTime { get; set; }

        public bool RequiresPackageReload { get; set; }
    }

    public class SettingsEditorControl : SettingsControlBase
    {
        public string Label { get; set; }

        public string Description { get; set; }

        public ControlDescriptionBase Control { get; set; }
    }

    public class SettingsSection : SettingsControlBase
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public bool IsExpanded { get; set; }

        /// <summary>Whether the section stands at the category's top level.</summary>
        public bool IsRootSection { get; set; }
    }

    public class SettingsCategory : SettingsControlBase
    {
        public string Header { get; set; }

        public string Description { get; set; }

        public bool IsHidden { get; set; }
    }
}

namespace UiPath.Studio.Api.Shared.Settings
{
    using UiPath.Studio.Activities.Api.Settings;

    public class SettingsFactory
    {
        public SettingsEditorControl CreateSettingsControl(string key, string label, ControlDescriptionBase control, string description)
        {
            return new SettingsEditorControl
            {
                Key = key,
                Label = label,
                Control = control,
                Description = description
            };
        }
    }
}

namespace UiPath.Studio.Api.Shared.Settings.Interfaces
{
    public interface ISettingsElement
    {
        string Key { get; }
    }

    public interface ISettingsControlBase : ISettingsElement
    {
        bool IsDesignTime { get; }

        bool RequiresPackageReload { get; }
    }

    public interface ISettingsEditorControl : ISettingsControlBase
    {
        IControlDescriptionBase Control { get; }

        string Description { get; }

        string Label { get; }
    }

    public interface ISettingsSection : ISettingsControlBase
    {
        string Description { get; }

        bool IsExpanded { get; }

        string Title { get; }

        IReadOnlyCollection<ISettingsEditorControl> Settings { get; }
    }

    public interface ISettingsCategoryDescription : ISettingsControlBase
    {
        string Description { get; }

        string Header { get; }

        bool IsHidden { get; }

        IReadOnlyCollection<ISettingsEditorControl> TopLevelSettings { get; }

        IReadOnlyCollection<ISettingsSection> Sections { get; }

        IReadOnlyCollection<ISettingsEditorControl> EnumerateSettingsControls();
    }
}
