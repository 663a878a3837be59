/*
 * Maps a WPF popup PlacementMode onto the theme's ControlPlacement enum, in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using UiPath.ClipboardAI.Themes.Apollo.Enums;

namespace UiPath.ClipboardAI.Themes.Apollo.Converters;

internal class PlacementModeToControlPlacementConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The value must be a boxed PlacementMode. Bottom, Left and Right map by name, and Top and
        // every other mode, such as Mouse or Center, fall back to Top.
        return (PlacementMode)value switch
        {
            PlacementMode.Bottom => ControlPlacement.Bottom,
            PlacementMode.Left => ControlPlacement.Left,
            PlacementMode.Right => ControlPlacement.Right,
            _ => ControlPlacement.Top
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // DoNothing leaves the binding source untouched, so nothing flows back from the target.
        return Binding.DoNothing;
    }
}
