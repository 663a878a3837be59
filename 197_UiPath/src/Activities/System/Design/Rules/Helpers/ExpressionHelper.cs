/*
 * Extracts the distinct names of saved-for-later values that a single expression string refers to.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UiPath.Activities.System.Design.Rules.Helpers
{
    internal static class ExpressionHelper
    {
        /// <summary>
        /// Example: in Saved.Values(Of String)("Customer"), the optional group spans ("Customer,
        /// and SavedName captures Customer lazily, stopping before the closing quote. The dot after
        /// Saved is unescaped and matches any character.
        /// </summary>
        private static readonly Regex SavedForLaterRegex =
            new Regex(@".*?Saved.Values\(Of .+?\)(.+?\""(?<SavedName>.+?))?\""");

        internal static IEnumerable<string> GetReferencedSavedForLaterValues(string expression)
        {
            if (expression == null)
            {
                return global::System.Linq.Enumerable.Empty<string>();
            }

            var savedForLaterValues = new HashSet<string>();

            // The HashSet keeps each name once per expression, so two references to "Customer" in
            // one expression produce a single entry.
            for (var match = SavedForLaterRegex.Match(expression); match.Success; match = match.NextMatch())
            {
                var savedValue = match.Groups["SavedName"].Value;
                savedForLaterValues.Add(savedValue);
            }

            return savedForLaterValues;
        }
    }
}
