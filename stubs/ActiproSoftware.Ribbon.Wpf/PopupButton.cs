// Stand-in for the ribbon's popup button: a button whose content is shown in a popup while
// IsPopupOpen is set; clicking it opens the popup. The ribbon's menu lists menu items.
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    public class PopupButton : ContentControl
    {
        public static readonly DependencyProperty IsPopupOpenProperty =
            DependencyProperty.Register(nameof(IsPopupOpen), typeof(bool), typeof(PopupButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool IsPopupOpen
        {
            get => (bool)GetValue(IsPopupOpenProperty);
            set => SetValue(IsPopupOpenProperty, value);
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            IsPopupOpen = true;
        }
    }
}

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    /// <summary>The ribbon's menu: a list of menu items, such as the popup of a popup button.</summary>
    public class Menu : ItemsControl
    {
        protected override bool IsItemItsOwnContainerOverride(object item) => item is MenuItem || item is Separator;

        protected override DependencyObject GetContainerForItemOverride() => new MenuItem();
    }
}

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    /// <summary>The ribbon's context menu: WPF's context menu in the ribbon's look.</summary>
    public class ContextMenu : System.Windows.Controls.ContextMenu
    {
    }
}
