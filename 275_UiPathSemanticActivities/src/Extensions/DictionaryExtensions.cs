/*
 * Helpers for header dictionaries and for UI node match results.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class DictionaryExtensions
    {
        /// <summary>
        /// The indexer replaces an existing megapixel value instead of adding a second one, and the
        /// same dictionary is returned for chaining.
        /// </summary>
        public static Dictionary<string, string> AddMegapixelsHeader(this Dictionary<string, string> headers, Size size)
        {
            headers["X-UIPATH-SEMANTIC-MP"] = size.GetMegapixels();
            return headers;
        }

        /// <summary>
        /// Reads only the first entry's matches, whatever selector keys it. It returns null rather
        /// than an empty array when there is nothing to return, so callers must null-check.
        /// </summary>
        public static IUiNodeX[] GetNodes(this IDictionary<ISelectorData, UiNodeMatchesResponse> result)
        {
            var response = result?.Values.FirstOrDefault();
            var matches = response?.Matches;
            if (matches.IsNullOrEmpty())
            {
                return null;
            }

            return matches.Select(f => f.NodeX).ToArray();
        }
    }
}
