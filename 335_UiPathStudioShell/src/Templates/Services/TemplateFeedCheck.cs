/*
 * Tells whether a feed URL belongs to the template sources. It opens a search session over every
 * source key, including prerelease packages, then checks whether any returned feed's Source equals
 * the URL according to IsPathEqual.
 */
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Shared;
using UiPath.Studio.Shell.Templates.Search;
using UiPath.Studio.Shell.Templates.Search.Interfaces;
using UiPath.Studio.Shell.Templates.Search.Nuget;

namespace UiPath.Studio.Shell.Templates.Services
{
    internal class TemplateFeedCheck
    {
        private readonly INugetTemplateSearchSource _nugetSource;

        public TemplateFeedCheck(INugetTemplateSearchSource nugetSource)
        {
            _nugetSource = nugetSource;
        }

        public async Task<bool> IsTemplatesFeed(string usedFeedUrl)
        {
            // A session is created on every call, and awaited before the feeds are read.
            await _nugetSource.CreateSession(new TemplateSearchArgs(string.Empty, TemplateSourceFilterKeys.All, true));
            // Any returns false when no feeds come back, so an empty feed list means "not a
            // templates feed".
            return _nugetSource.GetFeeds(UiPath.Studio.Shell.Templates.Search.TemplateSourceFilterKeys.All).Any(f => f.Source.IsPathEqual(usedFeedUrl));
        }
    }
}
