using System.Windows;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.StatusBar.ViewModels
{
    /// <summary>
    /// A text of the status bar, with its tooltip and weight; visible and enabled unless set otherwise.
    /// </summary>
    public class StatusBarLabelViewModel : NotifyPropertyChangedImpl, IStatusBarItem, UiPath.Studio.Contracts.IStatusBarItemViewModel
    {
        private bool _isVisible = true;
        private bool _isEnabled = true;
        private string _label;
        private object _toolTip;
        private FontWeight _fontWeight = FontWeights.Normal;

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

        public FontWeight FontWeight
        {
            get => _fontWeight;
            set => SetIfChanged(value, ref _fontWeight);
        }

        /// <summary>Where the item stands among the status bar's items: smaller first.</summary>
        public double OrderNumber { get; set; }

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
