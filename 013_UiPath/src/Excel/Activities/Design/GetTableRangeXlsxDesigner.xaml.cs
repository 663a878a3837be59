/*
 * Designer code-behind that exposes an Excel workbook filter for file dialogs. When a file is
 * picked, it replaces WorkbookPath with a new InArgument holding the path and sets Workbook to
 * null.
 */
using System.Activities.Presentation.Model;
using System.Windows;

namespace UiPath.Excel.Activities.Design
{
    public partial class GetTableRangeXlsxDesigner
    {
        public string XlsxFilter
        {
            get
            {
                return $"{Properties.UiPath_Excel_Activities_Design.XlsxFilter}|*.xlsx;*.xls";
            }
        }

        public GetTableRangeXlsxDesigner()
        {
            InitializeComponent();
        }

        private void FileSelected(object sender, RoutedEventArgs e)
        {
            // The event arguments are cast with as, so this relies on the raised event carrying
            // FileSelectedRoutedEventArgs to read Path.
            ModelItem.Properties["WorkbookPath"].SetValue(new System.Activities.InArgument<string>((e as UiPath.Activities.Presentation.FileSelectedRoutedEventArgs).Path));
            ModelItem.Properties["Workbook"].SetValue(null);
            // Handled stops the routed event from reaching parent elements.
            e.Handled = true;
        }
    }
}
