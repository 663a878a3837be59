/*
 * User control that exposes its button content as a bindable dependency property and forwards the
 * configure button's click as ConfigureButtonClick. The sender and arguments are passed through
 * unchanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.IntelligentOCR.Activities.Design.Training
{
    public partial class TrainExtractorsScopeControl : UserControl
    {
        public event RoutedEventHandler ConfigureButtonClick;

        public TrainExtractorsScopeControl()
        {
            InitializeComponent();
        }

        public object ButtonContent
        {
            get { return GetValue(ButtonContentProperty); }
            set { SetValue(ButtonContentProperty, value); }
        }

        /// <summary>
        /// Registered on this control type with a null default value.
        /// </summary>
        public static readonly DependencyProperty ButtonContentProperty =
            DependencyProperty.Register("ButtonContent", typeof(object), typeof(TrainExtractorsScopeControl),
                new PropertyMetadata(null));

        private void ConfigureButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no handler is attached.
            ConfigureButtonClick?.Invoke(sender, e);
        }
    }
}
