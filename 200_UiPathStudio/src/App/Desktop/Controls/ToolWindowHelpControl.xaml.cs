/*
 * Code-behind for a WPF user control that shows a title, a description and a large image. The
 * three values are dependency properties, so XAML can bind or style them. The CLR properties only
 * wrap GetValue and SetValue on those registered properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UiPath.Studio.App.Desktop.Controls
{
    public partial class ToolWindowHelpControl : UserControl
    {
        public ToolWindowHelpControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Backed by DescriptionProperty. It reads as an empty string until a value is set.
        /// </summary>
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        /// <summary>
        /// ImageSourceLargeProperty is registered without metadata, so this is null until a value
        /// is assigned.
        /// </summary>
        public ImageSource ImageSourceLarge
        {
            get { return (ImageSource)GetValue(ImageSourceLargeProperty); }
            set { SetValue(ImageSourceLargeProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// The PropertyMetadata gives the empty-string default, so bindings to Description or Title
        /// never see null before a value is set.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description)
            , typeof(string)
            , typeof(ToolWindowHelpControl)
            , new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ImageSourceLargeProperty = DependencyProperty.Register(nameof(ImageSourceLarge)
            , typeof(ImageSource)
            , typeof(ToolWindowHelpControl));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title)
            , typeof(string)
            , typeof(ToolWindowHelpControl)
            , new PropertyMetadata(string.Empty));
    }
}
