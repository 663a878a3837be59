// ReSharper disable once CheckNamespace

using System.Collections.Generic;

namespace UiPath.Shared.Contracts
{
    /// <summary>
    /// A mutable section whose settings grow through Add and AddRange in insertion order, with no
    /// check for duplicate keys.
    /// </summary>
    internal class ProjectSettingsSection : IProjectSettingsSection
    {
        private readonly List<ISetting> _settings = new List<ISetting>();

        public string Key { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public bool IsExpanded { get; set; }

        /// <summary>
        /// Exposes the backing list itself, so settings added later show through this sequence.
        /// </summary>
        public IEnumerable<ISetting> Settings => _settings;

        public void Add(ISetting setting)
        {
            _settings.Add(setting);
        }

        public void AddRange(IEnumerable<ISetting> settings)
        {
            _settings.AddRange(settings);
        }
    }
}
