/*
 * Designer code-behind that loads its markup and exposes an Excel workbook filter for file
 * dialogs.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Windows;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design
{
    public partial class OpenWorkbookDesigner
    {
        public string ExcelFilter
        {
            get
            {
                // Appends four semicolon-separated workbook patterns after a pipe to the localized
                // description.
                return UiPath_Excel_Activities_Design.ExcelFilter + "|*.xls;*.xlsx;*.xlsm;*.xlsb";
            }
        }
        public OpenWorkbookDesigner()
        {
            InitializeComponent();
        }
    }
}
