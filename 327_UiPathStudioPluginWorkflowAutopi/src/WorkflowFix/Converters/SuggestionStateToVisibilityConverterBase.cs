/*
 * Maps a SuggestionState to a Visibility for WPF bindings. States in the configured set give
 * Visible, and anything else gives the hidden value, which is Collapsed unless set otherwise. The
 * three subclasses fix that set: Loading only; the finished states Loaded, NotAvailable, Applied
 * and FailedToApply; and, for feedback, the same without NotAvailable. Conversion is one-way, and
 * ConvertBack throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Converters;

[ValueConversion(typeof(SuggestionState), typeof(Visibility))]
internal class SuggestionStateToVisibilityConverterBase : IValueConverter
{
    private readonly IEnumerable<SuggestionState> _visibleStates;
    private readonly Visibility _hiddenState;

    public SuggestionStateToVisibilityConverterBase(IEnumerable<SuggestionState> visibleStates, Visibility hiddenState = Visibility.Collapsed)
    {
        _visibleStates = visibleStates;
        _hiddenState = hiddenState;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        SuggestionState state;
        // A null or differently typed binding value never reaches the set lookup and yields the
        // hidden value.
        if (value is SuggestionState)
        {
            state = (SuggestionState)value;
        }
        else
        {
            return _hiddenState;
        }

        if(_visibleStates.Contains(state))
        {
            return Visibility.Visible;
        }

        return _hiddenState;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

internal class SuggestionStateToLoadingVisibility : SuggestionStateToVisibilityConverterBase
{
    public SuggestionStateToLoadingVisibility()
        : base(new[] { SuggestionState.Loading })
    {
    }
}

internal class SuggestionStateToLoadedVisibility : SuggestionStateToVisibilityConverterBase
{
    public SuggestionStateToLoadedVisibility()
        : base(new[] { SuggestionState.Loaded, SuggestionState.NotAvailable, SuggestionState.Applied, SuggestionState.FailedToApply })
    {
    }
}

[ValueConversion(typeof(SuggestionState), typeof(Visibility))]
internal class SuggestionStateToFeedbackVisibility : SuggestionStateToVisibilityConverterBase
{
    /// <summary>
    /// NotAvailable is left out, so when no suggestion is available the feedback area is hidden
    /// while the loaded area still shows.
    /// </summary>
    public SuggestionStateToFeedbackVisibility()
        : base(new[] { SuggestionState.Loaded, SuggestionState.Applied, SuggestionState.FailedToApply })
    {
    }
}
