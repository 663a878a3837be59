/*
 * Implements the settings contracts with mutable section properties, a growing list of settings
 * and a typed setting.
 */
using System.Collections.Generic;

namespace UiPath.Shared.Contracts
{
    internal class ProjectSettingsSection : IProjectSettingsSection
    {
        public string Key { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public bool IsExpanded { get; set; }

        public IEnumerable<ISetting> Settings => _settings;
        /// <summary>
        /// The list is exposed only as IEnumerable, so settings are added only through Add or
        /// AddRange.
        /// </summary>
        readonly List<ISetting> _settings = new List<ISetting>();

        public void Add(ISetting setting) => _settings.Add(setting);
        public void AddRange(IEnumerable<ISetting> settings) => _settings.AddRange(settings);
    }

    internal class Setting<T> : ISetting
    {
        public Setting(string key, string label, T defaultValue)
        {
            Key = key;
            Label = label;
            DefaultValue = defaultValue;
        }

        public string Key { get; }
        public string Label { get; }
        public T DefaultValue { get; }

        /// <summary>
        /// The explicit implementation boxes the typed default for callers that only see ISetting.
        /// </summary>
        object ISetting.DefaultValue => DefaultValue;
    }
}
