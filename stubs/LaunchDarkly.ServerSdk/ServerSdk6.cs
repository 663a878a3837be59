// Stand-in for the feature-flag service's server SDK (not served here): its 6.x API (namespaces
// LaunchDarkly.Sdk and LaunchDarkly.Sdk.Server) that part 231 builds and calls. As with the 5.x
// client beside it, the service can't be reached from here: an online client never receives flag
// data, so it never reports itself initialized, and every evaluation answers the caller's default.
using System;
using System.Collections.Generic;
using LaunchDarkly.Sdk.Server.Interfaces;

namespace LaunchDarkly.Sdk
{
    public sealed class User
    {
        private User(string key, IDictionary<string, string> custom)
        {
            Key = key;
            Custom = custom;
        }

        public string Key { get; }

        public IDictionary<string, string> Custom { get; }

        public static UserBuilder Builder(string key) => new UserBuilder(key);

        public sealed class UserBuilder
        {
            private readonly string _key;
            private readonly Dictionary<string, string> _custom = new Dictionary<string, string>();

            internal UserBuilder(string key)
            {
                _key = key;
            }

            /// <summary>
            /// Sets a custom attribute (a later value of the same name replaces the earlier one).
            /// </summary>
            public UserBuilder Custom(string name, string value)
            {
                _custom[name] = value;
                return this;
            }

            public User Build() => new User(_key, _custom);
        }
    }
}

namespace LaunchDarkly.Sdk.Server.Interfaces
{
    public interface ILdClient : IDisposable
    {
        bool Initialized { get; }

        bool BoolVariation(string key, User user, bool defaultValue = false);
    }
}

namespace LaunchDarkly.Sdk.Server
{
    public sealed class Configuration
    {
        internal Configuration(string sdkKey, TimeSpan startWaitTime, bool offline, EventProcessorBuilder events)
        {
            SdkKey = sdkKey;
            StartWaitTime = startWaitTime;
            Offline = offline;
            Events = events;
        }

        public string SdkKey { get; }

        public TimeSpan StartWaitTime { get; }

        public bool Offline { get; }

        public EventProcessorBuilder Events { get; }

        public static ConfigurationBuilder Builder(string sdkKey) => new ConfigurationBuilder(sdkKey);
    }

    public sealed class ConfigurationBuilder
    {
        private readonly string _sdkKey;
        private TimeSpan _startWaitTime = TimeSpan.FromSeconds(10);
        private bool _offline;
        private EventProcessorBuilder _events = new EventProcessorBuilder();

        internal ConfigurationBuilder(string sdkKey)
        {
            _sdkKey = sdkKey;
        }

        public ConfigurationBuilder StartWaitTime(TimeSpan startWaitTime)
        {
            _startWaitTime = startWaitTime;
            return this;
        }

        public ConfigurationBuilder Offline(bool offline)
        {
            _offline = offline;
            return this;
        }

        public ConfigurationBuilder Events(EventProcessorBuilder events)
        {
            _events = events;
            return this;
        }

        public Configuration Build() => new Configuration(_sdkKey, _startWaitTime, _offline, _events);
    }

    public static class Components
    {
        public static EventProcessorBuilder SendEvents() => new EventProcessorBuilder();
    }

    public sealed class EventProcessorBuilder
    {
        /// <summary>
        /// No user attribute but the key is sent with analytics events.
        /// </summary>
        public bool AllAttributesPrivateValue { get; private set; }

        public EventProcessorBuilder AllAttributesPrivate(bool allAttributesPrivate)
        {
            AllAttributesPrivateValue = allAttributesPrivate;
            return this;
        }
    }

    public sealed class LdClient : ILdClient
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
        public bool Initialized => _configuration.Offline && !_disposed;

        /// <summary>
        /// The flag's value for the user; with no flag data here, the caller's default.
        /// </summary>
        public bool BoolVariation(string key, User user, bool defaultValue = false) => defaultValue;

        public void Dispose()
        {
            _disposed = true;
        }
    }
}
