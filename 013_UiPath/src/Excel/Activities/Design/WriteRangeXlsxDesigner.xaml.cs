/*
 * Designer code-behind that loads its markup, offers a filter for xlsx and xls files, and turns a
 * selected file into the activity's workbook path.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Windows;
using UiPath.Activities.Presentation;
using UiPath.Excel.Activities.API;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design
{
    public partial class WriteRangeXlsxDesigner
    {
        public string XlsxFilter
        {
            get
            {
                // Pairs the localized description with the xlsx and xls patterns, separated by a
                // pipe as file dialog filters expect.
                return UiPath_Excel_Activities_Design.XlsxFilter + "|*.xlsx;*.xls";
            }
        }
        public WriteRangeXlsxDesigner()
        {
            InitializeComponent();
        }

        private void FileSelected(object sender, RoutedEventArgs e)
        {
            // Writes the chosen path as a literal InArgument to WorkbookPath and clears Workbook
            // so the two are not both set; marking the event handled stops it bubbling.
            ModelItem.Properties["WorkbookPath"].SetValue(new InArgument<string>((e as FileSelectedRoutedEventArgs).Path));
            ModelItem.Properties["Workbook"].SetValue(null);
            e.Handled = true;
        }
    }
}
