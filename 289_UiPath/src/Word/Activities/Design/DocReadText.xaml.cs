/*
 * Designer code-behind that handles a file being picked in the designer: it stores the chosen path
 * in the activity's FilePath argument as a literal InArgument<string>.
 */
using System.Activities;
using System.Windows;
using UiPath.Activities.Presentation;

namespace UiPath.Word.Activities.Design
{
    /// <summary>
    /// Interaction logic for DocReadTextDesigner.xaml
    /// </summary>
    public partial class DocReadTextDesigner
    {
        public DocReadTextDesigner()
        {
            InitializeComponent();
        }

        private void FileSelected(object sender, RoutedEventArgs e)
        {
            ModelItem.Properties[nameof(GenericBaseDesigner.FilePath)].SetValue(new InArgument<string>((e as FileSelectedRoutedEventArgs).Path));
            // Marking the routed event handled stops it from bubbling further up the visual tree
            // once the path is stored.
            e.Handled = true;
        }
    }
}
