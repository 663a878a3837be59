/*
 * Code-behind for a workflow designer that builds a file-dialog filter for Excel workbooks. When a
 * file is picked, it stores the chosen path as a new WorkbookPath argument and clears the Workbook
 * property. Any exception thrown by InitializeComponent is caught and ignored, so the designer
 * object is still created.
 */
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Activities.Presentation.View;
using System.Windows;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design
{
    public partial class AppendRangeXlsxDesigner
    {
        public string XlsxFilter
        {
            get
            {
                // The result uses the dialog format "description|patterns": a localized label,
                // then both the .xlsx and .xls extensions separated by a semicolon.
                return  $"{UiPath_Excel_Activities_Design.XlsxFilter}|*.xlsx;*.xls";
            }
        }

        public AppendRangeXlsxDesigner()
        {
            try
            {
                InitializeComponent();
            }
            catch
            {
            }
        }

        private void FileSelected(object sender, RoutedEventArgs e)
        {
            ModelItem.Properties["WorkbookPath"].SetValue(new System.Activities.InArgument<string>((e as UiPath.Activities.Presentation.FileSelectedRoutedEventArgs).Path));
            ModelItem.Properties["Workbook"].SetValue(null);
            e.Handled = true;
        }
    }
}
