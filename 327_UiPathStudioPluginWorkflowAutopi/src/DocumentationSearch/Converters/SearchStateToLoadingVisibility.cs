/*
 * Configures the shared SearchState visibility converter with the single state Loading, passing
 * Collapsed as the second argument.
 */
using System.Windows;
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Converters;

internal class SearchStateToLoadingVisibility : SearchStateToVisibilityConverterBase
{
    public SearchStateToLoadingVisibility() : base(new[] { SearchState.Loading }, Visibility.Collapsed)
    {
    }
}
