// Stand-in for the feature-flag service's server SDK (not served here): the user that flags are
// evaluated for, with its key and custom attributes.
using System.Collections.Generic;

namespace LaunchDarkly.Client
{
    public class User
    {
        public User(string key)
        {
            Key = key;
        }

        public string Key { get; set; }

        public IDictionary<string, string> Custom { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Sets a custom attribute (a later value of the same name replaces the earlier one).
        /// </summary>
        public User AndCustomAttribute(string name, string value)
        {
            Custom[name] = value;
            return this;
        }
    }
}
