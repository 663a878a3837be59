/*
 * Designer code-behind that loads its markup, supplies a file-dialog filter for xlsx and xls
 * workbooks, and copies a chosen file's path into the activity being designed.
 */
using System.Activities;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Controls;
using System.Activities.Statements;
using UiPath.Excel.Activities.Design.Properties;
using System.ComponentModel.DataAnnotations;
using UiPath.Activities.Presentation;

namespace UiPath.Excel.Activities.Design
{
    public partial class ReadCellXlsxDesigner
    {
        public string XlsxFilter
        {
            get
            {
                // Builds a "Description|patterns" filter: the localized description, then the xlsx
                // and xls patterns joined by a semicolon.
                return UiPath_Excel_Activities_Design.XlsxFilter + "|*.xlsx;*.xls";
            }
        }
        public ReadCellXlsxDesigner()
        {
            InitializeComponent();
        }

        private void FileSelected(object sender, RoutedEventArgs e)
        {
            // Replaces WorkbookPath with an InArgument holding the chosen path as a literal, then
            // clears Workbook so the path alone is set; Handled keeps parent elements from also
            // handling the event.
            ModelItem.Properties["WorkbookPath"].SetValue(new InArgument<string>((e as FileSelectedRoutedEventArgs).Path));
            ModelItem.Properties["Workbook"].SetValue(null);
            e.Handled = true;
        }
    }
}
