/*
 * Designer code-behind whose handler, on file selection, stores the path as an InArgument in
 * WorkbookPath and resets Workbook to null.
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
    /// Interaction logic for WriteRangeDesigner.xaml
    /// </summary>
    public partial class WriteRangeDesigner
    {
        public WriteRangeDesigner()
        {
            InitializeComponent();
        }

        #region Private Functions

        private void FileSelected(object sender, RoutedEventArgs e)
        {
            // The handler relies on receiving FileSelectedRoutedEventArgs; the null-forgiving cast
            // throws for anything else.
            ModelItem.Properties["WorkbookPath"].SetValue(new InArgument<string>((e as FileSelectedRoutedEventArgs)!.Path));
            // Clearing Workbook keeps the two workbook properties from both being set after a
            // pick.
            ModelItem.Properties["Workbook"].SetValue(null);
            // Handled prevents ancestors from also processing this event.
            e.Handled = true;
        }
        #endregion
    }
}
