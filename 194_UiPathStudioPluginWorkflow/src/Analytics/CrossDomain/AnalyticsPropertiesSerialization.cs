using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Analytics.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Analytics.CrossDomain
{
    /// <summary>
    /// An event's properties as they cross to the shell's domain: a serializable key/value array,
    /// rebuilt into the dictionary on the other side.
    /// </summary>
    public static class AnalyticsPropertiesSerialization
    {
        /// <summary>Null properties pack to an empty array.</summary>
        public static KeyValuePair<AnalyticsEventsProperties, string>[] Pack(this AnalyticsPropertiesDictionary properties) =>
            properties?.ToArray() ?? new KeyValuePair<AnalyticsEventsProperties, string>[0];

        /// <summary>Adds the packed pairs to the dictionary; a later pair of the same key wins.</summary>
        public static void Unpack(this AnalyticsPropertiesDictionary properties, IEnumerable<KeyValuePair<AnalyticsEventsProperties, string>> packed)
        {
            if (packed == null)
            {
                return;
            }

            foreach (var pair in packed)
            {
                properties[pair.Key] = pair.Value;
            }
        }
    }
}
