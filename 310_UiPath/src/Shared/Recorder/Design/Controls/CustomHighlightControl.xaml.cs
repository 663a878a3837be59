/*
 * WPF user control whose ViewModel dependency property copies each newly assigned highlight view
 * model into its DataContext, so bindings in the control's XAML resolve against it.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Shared.Recorder.Design.ViewModels.Contracts;

namespace UiPath.Shared.Recorder.Design.Controls
{
    /// <summary>
    /// Control used for displaying and controlling the options used for controlling the element highlight.
    /// </summary>
    internal partial class CustomHighlightControl : UserControl
    {
        private static void ViewModelPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is CustomHighlightControl control)
            {
                // DataContext follows ViewModel only through this callback, so setting DataContext
                // directly leaves ViewModel unchanged.
                control.DataContext = e.NewValue;
            }
        }

        /// <summary>
        /// WPF calls the registered callback only when the property's effective value changes, so
        /// assigning the same view model twice does nothing.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel),
            typeof(ICustomHighlightViewModel),
            typeof(CustomHighlightControl),
            new FrameworkPropertyMetadata(ViewModelPropertyChanged));

        public CustomHighlightControl()
        {
            InitializeComponent();
        }

        public ICustomHighlightViewModel ViewModel
        {
            get => (ICustomHighlightViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
    }
}
