/*
 * Provides name helpers and the match test used to search activities. NameWithNamespace cuts a
 * type name at the first comma or backtick, and Name keeps what follows the last dot. IsMatching
 * builds a list of (text, query, flag) entries and hands them to a single fuzzy-search call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UiPath.Studio.App.Search;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    internal static class ActivityModelHelper
    {
        private static readonly char[] _namespaceSeparators = new char[] { ',', '`' };

        // We saw that exceptions in NGramm generation, which occur mainly on Japan and Russian language. To avoid this,
        // the class name, which might be involved in NGramm generation is only used for a few cultures, where, it should be matched for
        // the class to be effectively used 
        private static readonly HashSet<string> cultureNamesWithClassNameMatch = new HashSet<string>(){"es", "ja", "zh-CN"}; 
        
        public static string NameWithNamespace(string fullyQualifiedName)
        {
            if (string.IsNullOrEmpty(fullyQualifiedName))
            {
                return string.Empty;
            }

            int i = fullyQualifiedName.IndexOfAny(_namespaceSeparators);

            if (i < 0)
            {
                return fullyQualifiedName;
            }

            // For "Ns.List`1, mscorlib" this returns "Ns.List", and Name then yields "List".
            return fullyQualifiedName.Substring(0, i);
        }

        public static string Name(string fullyQualifiedName)
        {
            var name = NameWithNamespace(fullyQualifiedName);
            // LastIndexOf returns -1 when there is no dot, so +1 keeps the whole string; null or
            // empty input gives an empty string.
            return name.Substring(name.LastIndexOf('.') + 1);
        }

        public static bool IsMatching(ActivityModel activityModel, string searchString, bool matchDescription, out double relevance)
        {
            string searchStringWithoutWhitespaces = searchString?.StripWhitespaces();
            
            // Each name and synonym is tried as typed and also with whitespace stripped from both
            // sides, so a query typed without spaces can still meet a spaced name.
            var searchProps = new List<(string, string, bool)>
            {
                (activityModel.Name, searchString, true),
                (activityModel.Name.StripWhitespaces(), searchStringWithoutWhitespaces, true)
            };

            foreach (string synonym in activityModel.ActivityNameSynonyms)
            {
                searchProps.Add((synonym, searchString, true));
                searchProps.Add((synonym.StripWhitespaces(), searchStringWithoutWhitespaces, true));
            }
            
            var currentCulture = CultureInfo.CurrentUICulture.Name;
            // The UI culture name must equal es, ja or zh-CN exactly; a culture such as es-ES adds
            // no class-name entry unless descriptions are searched.
            if (matchDescription || cultureNamesWithClassNameMatch.Contains(currentCulture))
            {
                searchProps.Add((activityModel.SearchClassName, searchStringWithoutWhitespaces, true));
            }

            if (matchDescription)
            {
                // The description is the only entry passed with a false flag.
                searchProps.Add((activityModel.Description, searchString, false)); 
            }

            if (FuzzySearch.HasFuzzyMatch(searchProps.ToArray(), out relevance, SearchOptions.SearchIsContains, minMatch: 0.89, fuzzyMatchThreshold: 0.8))
            {
                return true;
            }

            return false;
        }
    }
}
