// Stand-in for the feature-flag service's server SDK (not served here): the client. The service
// itself is not rebuilt and can't be reached from here: an online client never receives flag data,
// so it never reports itself initialized, and every evaluation answers the caller's default, as
// the SDK does for a flag it doesn't know.
using System;

namespace LaunchDarkly.Client
{
    public class LdClient : IDisposable
    {
        private readonly Configuration _configuration;
        private bool _disposed;

        public LdClient(Configuration configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        /// <summary>
        /// Whether flag data has arrived from the service; an offline client counts as initialized.
        /// </summary>
        public bool Initialized() => _configuration.Offline && !_disposed;

        /// <summary>
        /// The flag's value for the user; with no flag data here, the caller's default.
        /// </summary>
        public virtual bool BoolVariation(string key, User user, bool defaultValue) => defaultValue;

        public void Dispose()
        {
            _disposed = true;
        }
    }
}
