// Stand-in for the ribbon library's window: a plain WPF window with the application's name.
using System.Windows;

namespace ActiproSoftware.Windows.Controls.Ribbon
{
    public class RibbonWindow : Window
    {
        public static readonly DependencyProperty ApplicationNameProperty = DependencyProperty.Register(
            nameof(ApplicationName), typeof(string), typeof(RibbonWindow), new PropertyMetadata(null));

        /// <summary>The application's name, shown with the document's in the title bar.</summary>
        public string ApplicationName
        {
            get => (string)GetValue(ApplicationNameProperty);
            set => SetValue(ApplicationNameProperty, value);
        }
    }
}
