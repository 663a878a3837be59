/*
 * Designer code-behind that loads its markup when constructed and turns a file-selection event
 * into the activity's workbook path.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Windows;
using UiPath.Activities.Presentation;
using UiPath.Excel.Activities.API;

namespace UiPath.Excel.Activities.Design
{
    public partial class AppendRangeDesigner
    {
        public AppendRangeDesigner()
        {
            try
            {
                InitializeComponent();
            }
            catch { }
        }

        private void FileSelected(object sender, RoutedEventArgs e)
        {
            // Stores the picked path as a literal InArgument in WorkbookPath, then clears Workbook
            // so only the path is set; Handled stops the routed event from bubbling further.
            ModelItem.Properties["WorkbookPath"].SetValue(new InArgument<string>((e as FileSelectedRoutedEventArgs).Path));
            ModelItem.Properties["Workbook"].SetValue(null);
            e.Handled = true;
        }
    }
}
