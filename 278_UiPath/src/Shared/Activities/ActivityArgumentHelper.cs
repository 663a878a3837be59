using System.Activities;
using System.Collections.Generic;

namespace UiPath.Shared.Activities
{
    internal static class ActivityArgumentHelper
    {
        /// <summary>
        /// Whether two argument dictionaries hold the same names with arguments of the same type and
        /// direction (their values aside).
        /// </summary>
        public static bool IsMatchingArgumentsDictionary(IDictionary<string, Argument> existing, IDictionary<string, Argument> arguments)
        {
            if (existing == null || arguments == null)
                return existing == arguments;
            if (existing.Count != arguments.Count)
                return false;
            foreach (var pair in arguments)
            {
                if (!existing.TryGetValue(pair.Key, out var argument))
                    return false;
                if (argument?.GetType() != pair.Value?.GetType() || argument?.Direction != pair.Value?.Direction)
                    return false;
            }
            return true;
        }
    }
}
