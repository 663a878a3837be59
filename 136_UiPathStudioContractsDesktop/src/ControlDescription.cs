using System;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// A control that a plug-in puts on the studio's ribbon or in one of its menus: its texts, icon and
    /// state, which the ribbon follows while the control is shown, and the key that its menu items name as
    /// their parent.
    /// </summary>
    public class ControlDescription : NotifyPropertyChangedImpl
    {
        private string _label;
        private string _tooltip;
        private bool _isEnabled = true;
        private bool _isVisible = true;
#if NETFRAMEWORK
        private System.Windows.Media.Brush _iconBrush;
#endif

        public string Key { get; } = Guid.NewGuid().ToString();

        public string Label
        {
            get => _label;
            set => SetIfChanged(value, ref _label);
        }

        public string Tooltip
        {
            get => _tooltip;
            set => SetIfChanged(value, ref _tooltip);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetIfChanged(value, ref _isEnabled);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetIfChanged(value, ref _isVisible);
        }

        public string AutomationId { get; set; }

        /// <summary>The keys that reach the control from the keyboard once the ribbon shows its key tips.</summary>
        public string KeyTipAccessText { get; set; }

#if NETFRAMEWORK
        public System.Windows.Media.Brush IconBrush
        {
            get => _iconBrush;
            set => SetIfChanged(value, ref _iconBrush);
        }
#endif
    }

    /// <summary>A ribbon button that can be on or off (its command switches it).</summary>
    public class ToggleButtonDescription : ButtonDescription
    {
        private bool _isChecked;

        public bool IsChecked
        {
            get => _isChecked;
            set => SetIfChanged(value, ref _isChecked);
        }
    }

    /// <summary>A ribbon button with a menu of its own: the menu's items name the button's key as their parent.</summary>
    public class ButtonWithMenuDescription : ButtonDescription
    {
    }

    /// <summary>A ribbon toggle button with a menu of its own.</summary>
    public class ToggleButtonWithMenuDescription : ToggleButtonDescription
    {
    }

    /// <summary>An item of a ribbon control's menu.</summary>
    public class BarMenuItemDescription : ActionControlDescription
    {
    }
}
