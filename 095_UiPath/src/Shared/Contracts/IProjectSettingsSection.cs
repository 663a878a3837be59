/*
 * Describes a settings section with its settings, each setting having a key, a label and an
 * untyped default value.
 */
using System.Collections.Generic;

namespace UiPath.Shared.Contracts
{
    internal interface IProjectSettingsSection
    {
        string Key { get; }
        string Title { get; }
        string Description { get; }
        bool IsExpanded { get; }
        IEnumerable<ISetting> Settings { get; }
    }

    internal interface ISetting
    {
        string Key { get; }
        string Label { get; }
        object DefaultValue { get; }
    }
}
