/*
 * Designer code-behind that builds its XAML view and, when a file is picked, writes the chosen
 * path into WorkbookPath and clears Workbook.
 */
using System.Activities;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.View;
using UiPath.Excel.Activities.Design.Properties;
using System.Windows;
using UiPath.Activities.Presentation;

namespace UiPath.Excel.Activities.Design
{
    /// <summary>
    /// Interaction logic for ReadArrayDesigner.xaml
    /// </summary>
    public partial class ReadArrayDesigner
    {
        public ReadArrayDesigner()
        {
            InitializeComponent();
        }

        #region Private Functions

        private void FileSelected(object sender, RoutedEventArgs e)
        {
            // The null-forgiving cast requires the event args to be FileSelectedRoutedEventArgs;
            // other args would throw here.
            ModelItem.Properties["WorkbookPath"].SetValue(new InArgument<string>((e as FileSelectedRoutedEventArgs)!.Path));
            // Clearing Workbook keeps the two workbook properties from both being set after a
            // pick.
            ModelItem.Properties["Workbook"].SetValue(null);
            // Marking the event handled stops WPF routing it to ancestor elements.
            e.Handled = true;
        }
        #endregion
    }
}
