// Stand-in for the shared library's popup button and glass window: a button that opens its popup menu
// (a context menu placed at the button) when clicked or when IsPopupOpen is set, raising opening (which
// a handler may cancel), opened and closed events; a window whose frame extends into the client area
// (here a plain window).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ActiproSoftware.Windows
{
    public delegate void CancelRoutedEventHandler(object sender, CancelRoutedEventArgs e);

    /// <summary>Routed event data that a handler can cancel.</summary>
    public class CancelRoutedEventArgs : RoutedEventArgs
    {
        public CancelRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public bool Cancel { get; set; }
    }
}

namespace ActiproSoftware.Windows.Controls
{
    public class GlassWindow : Window
    {
    }

    public class PopupButton : ContentControl
    {
        public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register(
            nameof(IsPopupOpen), typeof(bool), typeof(PopupButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((PopupButton)d).OnIsPopupOpenChanged((bool)e.NewValue)));

        public static readonly DependencyProperty PopupMenuProperty = DependencyProperty.Register(
            nameof(PopupMenu), typeof(ContextMenu), typeof(PopupButton));

        public static readonly RoutedEvent PopupOpeningEvent = EventManager.RegisterRoutedEvent(
            nameof(PopupOpening), RoutingStrategy.Bubble, typeof(CancelRoutedEventHandler), typeof(PopupButton));

        public static readonly RoutedEvent PopupOpenedEvent = EventManager.RegisterRoutedEvent(
            nameof(PopupOpened), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PopupButton));

        public static readonly RoutedEvent PopupClosedEvent = EventManager.RegisterRoutedEvent(
            nameof(PopupClosed), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PopupButton));

        public bool IsPopupOpen
        {
            get => (bool)GetValue(IsPopupOpenProperty);
            set => SetValue(IsPopupOpenProperty, value);
        }

        /// <summary>The menu that the popup shows.</summary>
        public ContextMenu PopupMenu
        {
            get => (ContextMenu)GetValue(PopupMenuProperty);
            set => SetValue(PopupMenuProperty, value);
        }

        public event CancelRoutedEventHandler PopupOpening
        {
            add => AddHandler(PopupOpeningEvent, value);
            remove => RemoveHandler(PopupOpeningEvent, value);
        }

        public event RoutedEventHandler PopupOpened
        {
            add => AddHandler(PopupOpenedEvent, value);
            remove => RemoveHandler(PopupOpenedEvent, value);
        }

        public event RoutedEventHandler PopupClosed
        {
            add => AddHandler(PopupClosedEvent, value);
            remove => RemoveHandler(PopupClosedEvent, value);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            IsPopupOpen = !IsPopupOpen;
        }

        private void OnIsPopupOpenChanged(bool open)
        {
            if (open)
            {
                var opening = new CancelRoutedEventArgs(PopupOpeningEvent, this);
                RaiseEvent(opening);
                if (opening.Cancel)
                {
                    IsPopupOpen = false;
                    return;
                }

                if (PopupMenu != null)
                {
                    PopupMenu.PlacementTarget = this;
                    PopupMenu.Placement = PlacementMode.Bottom;
                    PopupMenu.Closed -= OnPopupMenuClosed;
                    PopupMenu.Closed += OnPopupMenuClosed;
                    PopupMenu.IsOpen = true;
                }

                RaiseEvent(new RoutedEventArgs(PopupOpenedEvent, this));
            }
            else
            {
                if (PopupMenu != null && PopupMenu.IsOpen)
                {
                    PopupMenu.IsOpen = false;
                }

                RaiseEvent(new RoutedEventArgs(PopupClosedEvent, this));
            }
        }

        private void OnPopupMenuClosed(object sender, RoutedEventArgs e) => IsPopupOpen = false;
    }
}
