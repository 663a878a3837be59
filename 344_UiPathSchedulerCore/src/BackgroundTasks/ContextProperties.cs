/*
 * Holds string key/value context for a background task as a dictionary. Trace and span identifiers
 * are typed views over two fixed keys. A serialized string is turned into an instance through
 * CachedValue.Get.
 */
using System.Collections.Generic;
using UiPath.Scheduler.Core.Components;
using UiPath.Scheduler.Core.Serialization;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public class ContextProperties : Dictionary<string, string>
    {
        /// <summary>
        /// The value lives in the dictionary under the TraceId key, so the property is kept out of
        /// JSON. Reading returns null when the key is absent, and setting adds or overwrites the
        /// entry.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string TraceId
        {
            get
            {
                if (!TryGetValue("TraceId", out var value))
                {
                    return null;
                }

                return value;
            }
            set
            {
                this["TraceId"] = value;
            }
        }

        /// <summary>
        /// Same pattern as TraceId, backed by the SpanId key.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string SpanId
        {
            get
            {
                if (!TryGetValue("SpanId", out var value))
                {
                    return null;
                }

                return value;
            }
            set
            {
                this["SpanId"] = value;
            }
        }

        /// <summary>
        /// Blank or whitespace input clears the caller's cache slot and returns null. Otherwise
        /// CachedValue.Get gets the string, a factory that deserializes it and pairs the result
        /// with its source string, and the slot by ref.
        /// </summary>
        public static CachedValue<ContextProperties, string> GetCachedValue(string properties, ref CachedValue<ContextProperties, string> cachedValue)
        {
            if (string.IsNullOrWhiteSpace(properties))
            {
                cachedValue = null;
                return null;
            }

            return CachedValue.Get(properties, (s) => new CachedValue<ContextProperties, string>(SerializationHelper.Deserialize<ContextProperties>(s), s), ref cachedValue);
        }
    }
}
