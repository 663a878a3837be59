// ReSharper disable once CheckNamespace

using System.Collections.Generic;

namespace UiPath.Shared.Contracts
{
    /// <summary>
    /// A titled group of settings, which SettingExtensions copies into a Studio SettingsSection.
    /// </summary>
    internal interface IProjectSettingsSection
    {
        string Key { get; }

        string Title { get; }

        string Description { get; }

        bool IsExpanded { get; }

        IEnumerable<ISetting> Settings { get; }
    }
}
