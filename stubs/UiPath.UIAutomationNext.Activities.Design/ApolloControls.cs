// Stand-in for the maker's themed ("Apollo") window parts of the UI-automation designer library: the title bar that
// drags its window, the plain themed button and the element that resizes a borderless window; only what part 400 uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UiPath.UIAutomationNext.Activities.Design.Themes.Apollo.Controls
{
    /// <summary>A themed button: a plain WPF button here.</summary>
    public class ApolloButton : Button
    {
    }

    /// <summary>
    /// The title bar of a borderless window: a left press raises DragMoveStarting and then drags the window.
    /// </summary>
    public class ApolloTitleBar : ContentControl
    {
        public static readonly RoutedEvent DragMoveStartingEvent = EventManager.RegisterRoutedEvent(
            nameof(DragMoveStarting), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ApolloTitleBar));

        public ApolloTitleBar()
        {
            Focusable = true;
        }

        public event RoutedEventHandler DragMoveStarting
        {
            add => AddHandler(DragMoveStartingEvent, value);
            remove => RemoveHandler(DragMoveStartingEvent, value);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            RaiseEvent(new RoutedEventArgs(DragMoveStartingEvent, this));
            Window.GetWindow(this)?.DragMove();
        }
    }

    /// <summary>An edge or corner of a borderless window that resizes it when dragged.</summary>
    public class ApolloWindowResizeElement : Control
    {
    }
}
