/*
 * Declares a SearchState-to-Visibility converter that hands the shared base converter the states
 * Loaded, Answered and NotAnswered, with Collapsed as its second argument.
 */
using System.Windows;
using System.Windows.Data;
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Converters;

[ValueConversion(typeof(SearchState), typeof(Visibility))]
internal class SearchStateToFeedbackVisibility : SearchStateToVisibilityConverterBase
{
    public SearchStateToFeedbackVisibility()
        : base(
            new List<SearchState>
            {
                SearchState.Loaded,
                SearchState.Answered,
                SearchState.NotAnswered
            },
            Visibility.Collapsed)
    {
    }
}
