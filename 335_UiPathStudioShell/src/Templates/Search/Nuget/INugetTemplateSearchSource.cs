/*
 * Extends a template search source with IFeed lookup by source keys and with invalidation of its
 * feeds.
 */
using System.Collections.Generic;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.Studio.Shell.Templates.Search.Interfaces;

namespace UiPath.Studio.Shell.Templates.Search.Nuget
{
    internal interface INugetTemplateSearchSource : ITemplateSearchSource
    {
        IEnumerable<IFeed> GetFeeds(string[] sourceKeys);
        void InvalidateFeeds();
    }
}
