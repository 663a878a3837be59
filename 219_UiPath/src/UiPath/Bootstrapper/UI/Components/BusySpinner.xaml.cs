/*
 * A user control showing a busy indicator with a caption; DisplayText is stored in a dependency
 * property, so markup can bind or style the caption text.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Bootstrapper.UI.Components
{
    /// <summary>
    /// Interaction logic for BusySpinner.xaml
    /// </summary>
    public partial class BusySpinner : UserControl
    {
        public BusySpinner()
        {
            InitializeComponent();
        }

        public string DisplayText
        {
            get => (string)GetValue(DisplayTextProperty);
            set => SetValue(DisplayTextProperty, value);
        }

        /// <summary>
        /// Registered with no metadata, so the caption is null until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty DisplayTextProperty =
            DependencyProperty.Register("DisplayText", typeof(string), typeof(BusySpinner));
    }
}
