/*
 * Configures the shared SearchState visibility converter with the single state Loaded, passing
 * Collapsed as the second argument.
 */
using System.Windows;
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Converters;

internal class SearchStateToLoadedVisibility : SearchStateToVisibilityConverterBase
{
    public SearchStateToLoadedVisibility() : base([SearchState.Loaded], Visibility.Collapsed)
    {
    }
}
