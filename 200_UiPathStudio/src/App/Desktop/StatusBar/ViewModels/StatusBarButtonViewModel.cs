using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.StatusBar.ViewModels
{
    /// <summary>
    /// A button of the status bar: label, icon, tooltip and command; visible and enabled unless set
    /// otherwise.
    /// </summary>
    public class StatusBarButtonViewModel : NotifyPropertyChangedImpl, IStatusBarItem, UiPath.Studio.Contracts.IStatusBarItemViewModel
    {
        private bool _isVisible = true;
        private bool _isEnabled = true;
        private string _label;
        private object _toolTip;
        private Brush _iconBrush;
        private Thickness _padding;
        private bool _useMonochromeImage = true;
        private ICommand _command;

        public bool IsVisible
        {
            get => _isVisible;
            set => SetIfChanged(value, ref _isVisible);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetIfChanged(value, ref _isEnabled);
        }

        public string Label
        {
            get => _label;
            set => SetIfChanged(value, ref _label);
        }

        public object ToolTip
        {
            get => _toolTip;
            set => SetIfChanged(value, ref _toolTip);
        }

        public Brush IconBrush
        {
            get => _iconBrush;
            set => SetIfChanged(value, ref _iconBrush);
        }

        public Thickness Padding
        {
            get => _padding;
            set => SetIfChanged(value, ref _padding);
        }

        /// <summary>Whether the icon is drawn in the theme's single colour instead of its own colours.</summary>
        /// <summary>Where the item stands among the status bar's items: smaller first.</summary>
        public double OrderNumber { get; set; }

        public bool UseMonochromeImage
        {
            get => _useMonochromeImage;
            set => SetIfChanged(value, ref _useMonochromeImage);
        }

        public ICommand Command
        {
            get => _command;
            set => SetIfChanged(value, ref _command);
        }

        /// <summary>Called once the status bar shows the item.</summary>
        public virtual void OnItemRegistered()
        {
        }

        /// <summary>Called once the status bar no longer shows the item.</summary>
        public virtual void OnItemUnregistered()
        {
        }
    }
}
