using System;
using UiPath.Shared;

namespace UiPath.Agent
{
    public static class ProcessSearchHelper
    {
        /// <summary>
        /// Returns true if the process name contains every term of the filter.
        /// Terms are separated by " AND " (conjunction query),
        /// e.g. report AND 2018
        /// </summary>
        /// <param name="processName"></param>
        /// <param name="filter"> Contains one or more terms joined by " AND "</param>
        /// <returns></returns>
        public static bool Matches(string processName, string filter)
        {
            // An empty or whitespace filter matches every process, so the full list shows when no
            // filter is typed.
            if (string.IsNullOrWhiteSpace(filter))
            {
                return true;
            }

            // The filter is upper-cased before splitting, so "and" or "And" between terms also
            // works as the separator, not only "AND".
            var upperCaseFilter = filter.Trim().ToUpperInvariant();
            var conjunction = " AND ";
            // Only " AND " with spaces on both sides splits. "report AND 2018" gives two terms,
            // while "reportAND2018" stays as one term.
            var conjunctionFilters = upperCaseFilter.Split(new []{conjunction}, StringSplitOptions.RemoveEmptyEntries);

            foreach (var atom in conjunctionFilters)
            {
                // Any term not found rejects the process. A null processName is not checked here.
                if (!processName.InvariantContains(atom.Trim()))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
