/*
 * Opens an element's tooltip when the element gets keyboard focus and closes it when focus leaves,
 * so the tooltip shows without a mouse hover. Initialize subscribes to GotFocus and LostFocus on
 * the attached element, and Clear removes the same handlers. If the ToolTip property already holds
 * a ToolTip control, that control is opened or closed directly. Otherwise the value becomes the
 * content of one reused ToolTip field, which is placed below the element.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.App.Desktop.Behaviors
{
    [ExcludeFromCodeCoverage]
    public class ShowTooltipOnFocusBehavior : BehaviorBase<FrameworkElement>
    {
        /// <summary>
        /// A single wrapper is shared by every focus change on this behavior, so each new focus
        /// replaces its content and placement.
        /// </summary>
        readonly ToolTip _tempToolTip = new ToolTip();

        protected override void Initialize()
        {
            base.Initialize();
            AssociatedObject.GotFocus += AssociatedObject_GotFocus;
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;
        }

        protected override void Clear()
        {
            base.Clear();
            AssociatedObject.GotFocus -= AssociatedObject_GotFocus;
            AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
        }

        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element.ToolTip != null)
            {
                ToolTip tooltip = element.ToolTip as ToolTip;

                if (tooltip != null)
                {
                    tooltip.IsOpen = true;
                }
                else
                {
                    _tempToolTip.Content = element.ToolTip;
                    // With StaysOpen false, the wrapper also closes when the user clicks
                    // elsewhere, not only on LostFocus.
                    _tempToolTip.StaysOpen = false;
                    _tempToolTip.IsOpen = true;
                    _tempToolTip.PlacementTarget = element;
                    _tempToolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    // Positions the wrapper below the element, shifted 50 units right and 5 units
                    // down from its bottom-left corner.
                    _tempToolTip.HorizontalOffset = 50;
                    _tempToolTip.VerticalOffset = 5;
                }
            }
        }

        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element.ToolTip != null)
            {
                ToolTip tooltip = element.ToolTip as ToolTip;

                if (tooltip != null)
                {
                    tooltip.IsOpen = false;
                }
                else
                {
                    // Content that is not a ToolTip control was shown through the shared wrapper,
                    // so closing the wrapper hides it.
                    _tempToolTip.IsOpen = false;
                }
            }
        }
    }
}
