/*
 * Declares a source that opens an ITemplateSearchSession for the given search arguments.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Shell.Templates.Search.Interfaces
{
    internal interface ITemplateSearchSource
    {
        Task<ITemplateSearchSession> CreateSession(TemplateSearchArgs args);
    }
}
