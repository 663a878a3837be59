using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace UiPath.Shared.Activities.Design.Controls
{
    /// <summary>A file path box with a browse button that fills it from an open-file dialog.</summary>
    public class FilePathControl : UserControl
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(FilePathControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public FilePathControl()
        {
            var box = new TextBox();
            box.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("Text") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
            var browse = new Button { Content = "...", Width = 24 };
            browse.Click += (sender, e) => Browse();
            DockPanel.SetDock(browse, Dock.Right);
            var panel = new DockPanel();
            panel.Children.Add(browse);
            panel.Children.Add(box);
            Content = panel;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        void Browse()
        {
            var dialog = new OpenFileDialog { CheckFileExists = false };
            if (dialog.ShowDialog() == true)
            {
                Text = dialog.FileName;
            }
        }
    }
}
