using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Tests.Common
{
    /// <summary>
    /// Profile stub: the properties are plain settable values and GetValues always yields an empty
    /// sequence.
    /// </summary>
    public class TestProfile : IProfile
    {
        private Dictionary<string, bool> _flags = new Dictionary<string, bool>();
        /// <inheritdoc />
        public string ProfileKey { get; set; }

        /// <inheritdoc />
        public string DisplayName { get; set; }

        /// <inheritdoc />
        public bool IsUserSelectable { get; set; }

        /// <inheritdoc />
        public bool IsAvailable { get; set; }

        /// <inheritdoc />
        public IEnumerable<string> GetValues(string key)
        {
            return Enumerable.Empty<string>();
        }

        /// <inheritdoc />
        public bool GetFlag(string key)
        {
            // A key not present in _flags is an unset flag, so it reads as off.
            return _flags.TryGetValue(key, out var value) && value;
        }

        /// <inheritdoc />
        public bool GetFlag(string key, bool ignoreUserSettings) => GetFlag(key);
    }
}
