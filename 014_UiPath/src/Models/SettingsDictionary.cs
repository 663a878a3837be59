/*
 * A string-keyed dictionary whose keys compare case-insensitively under the invariant culture, so
 * "tracinglevel" and "TracingLevel" are the same entry. MergeWith copies entries in and overwrites
 * existing keys. GetOrDefault reads a setting by its ExecSetting name and converts it, falling
 * back to the given default.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UiPath.Models
{
    public class SettingsDictionary : Dictionary<string, object>
    {
        public SettingsDictionary() : base(StringComparer.InvariantCultureIgnoreCase)
        { }

        public SettingsDictionary(IDictionary<string, object> dict) : this()
        {
            if (dict != null)
            {
                MergeWith(dict);
            }
        }

        public void MergeWith(IDictionary<string, object> newDict)
        {
            if (newDict == null)
                return;
            foreach (var pair in newDict)
            {
                // The indexer adds a new key or replaces an existing one, so when the source has
                // keys that differ only by case, the last one wins.
                this[pair.Key] = pair.Value;
            }
        }

        public T GetOrDefault<T>(ExecSetting key, T defValue)
        {
            // key.ToString() gives the enum member's name, for example "ResolutionWidth".
            if (TryGetValue(key.ToString(), out var value))
            {
                try
                {
                    // With T as int, the string "1920" becomes 1920. A value that can't be
                    // converted, or a null for a value type, throws; the exception is traced and
                    // defValue is returned.
                    return (T) Convert.ChangeType(value, typeof(T));
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("KnownSettingsExtensions.GetOrDefault: " + ex);
                }
            }

            return defValue;
        }
    }
}
