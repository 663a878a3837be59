/*
 * Mutable settings section that holds header fields and collects settings in the order they are
 * added.
 */
using System.Collections.Generic;

namespace UiPath.Shared.Contracts
{
    internal class ProjectSettingsSection : IProjectSettingsSection
    {
        private readonly List<ISetting> _settings = new List<ISetting>();

        public string Key { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public bool IsExpanded { get; set; }

        /// <summary>
        /// Exposes the backing list itself, so callers enumerating it also see later additions.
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
