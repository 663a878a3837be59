/*
 * Shows search results while loading and once loaded; any other state hides them with Hidden,
 * which keeps their layout space, instead of the base default Collapsed.
 */
using System.Windows;
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Converters;

internal class SearchStateToSearchResultVisibility : SearchStateToVisibilityConverterBase
{
    public SearchStateToSearchResultVisibility() : base([SearchState.Loading, SearchState.Loaded], Visibility.Hidden)
    {
    }
}
