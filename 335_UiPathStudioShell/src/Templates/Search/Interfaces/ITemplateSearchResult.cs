/*
 * Declares a template search result that exposes only a string Id.
 */
namespace UiPath.Studio.Shell.Templates.Search.Interfaces
{
    internal interface ITemplateSearchResult
    {
        string Id { get; }
    }
}
