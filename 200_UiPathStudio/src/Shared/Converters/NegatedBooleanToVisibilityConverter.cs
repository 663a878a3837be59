/*
 * Configures BooleanConverter with Hidden first and Visible second. Unlike Collapsed, Hidden still
 * reserves layout space.
 */
using System.Windows;

namespace UiPath.Studio.Shared.Converters
{
    public sealed class NegatedBooleanToVisibilityConverter : BooleanConverter<Visibility>
    {
        public NegatedBooleanToVisibilityConverter() : base(Visibility.Hidden, Visibility.Visible)
        {
        }
    }
}
