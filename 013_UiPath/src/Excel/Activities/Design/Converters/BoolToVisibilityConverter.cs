/*
 * Specializes the shared boolean converter so that true shows the element and false collapses it
 * out of layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace UiPath.Excel.Activities.Design.Converters;

[ExcludeFromCodeCoverage]
internal class BoolToVisibilityConverter : UiPath.Shared.Activities.Design.Converters.BoolToGenericConverter<Visibility>
{
    public BoolToVisibilityConverter()
    {
        True = Visibility.Visible;
        False = Visibility.Collapsed;
    }
}
