using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.App.Search
{
    public static class SearchUtils
    {
        /// <summary>
        /// Whether a search for the given tags looks at results of these kinds: a search with no
        /// tags looks at every kind, else at the kinds it names (case aside).
        /// </summary>
        public static bool ShouldSearch(this IEnumerable<string> searchTags, params string[] resultTags)
        {
            var wanted = searchTags?.ToList();
            if (wanted == null || wanted.Count == 0)
            {
                return true;
            }

            return resultTags.Any(tag => wanted.Contains(tag, StringComparer.OrdinalIgnoreCase));
        }
    }
}
