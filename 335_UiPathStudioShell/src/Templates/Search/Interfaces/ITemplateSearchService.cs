/*
 * Declares creation of a root template search session from TemplateSearchArgs, plus invalidation
 * of the search sources.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Search;
using UiPath.Studio.Shell.Templates.Search.Interfaces;

namespace UiPath.Studio.Shell.Templates.Search.Interfaces
{
    internal interface ITemplateSearchService
    {
        Task<IRootTemplateSearchSession> CreateSearchSession(TemplateSearchArgs args);

        void InvalidateSources();
    }
}
