/*
 * Converts a SearchState to a WPF Visibility: Visible when the state is in the configured set,
 * otherwise the configured hidden value (Collapsed by default). Inputs that are not a SearchState,
 * null included, also get the hidden value.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Converters;

[ValueConversion(typeof(SearchState), typeof(Visibility))]
internal class SearchStateToVisibilityConverterBase(
    IEnumerable<SearchState> visibleStates,
    Visibility hiddenState = Visibility.Collapsed) : IValueConverter
{
    private readonly IEnumerable<SearchState> _visibleStates = visibleStates;

    private readonly Visibility _hiddenState = hiddenState;

    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        if (value is not SearchState searchState)
            return _hiddenState;

        // Contains walks the enumerable on each conversion, so a sequence with deferred evaluation
        // would be evaluated again every time.
        return _visibleStates.Contains(searchState) 
            ? Visibility.Visible
            : _hiddenState;
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // Conversion is one-way only, so these converters suit OneWay bindings.
        throw new NotSupportedException();
    }
}
