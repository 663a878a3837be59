/*
 * Holds the inputs of a template search, all set once in the constructor: the term, the source
 * keys to search, and whether prerelease packages count. TemplateFeedCheck passes an empty term,
 * every key and true.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Shell.Templates.Search.Interfaces
{
    public class TemplateSearchArgs
    {
        public TemplateSearchArgs(string searchTerm, IReadOnlyCollection<string> sourceKeys, bool includePrerelease)
        {
            SearchTerm = searchTerm;
            SourceKeys = sourceKeys;
            IncludePrerelease = includePrerelease;
        }

        public bool IncludePrerelease { get; }
        public string SearchTerm { get; }
        public IReadOnlyCollection<string> SourceKeys { get; }
    }
}
