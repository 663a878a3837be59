/*
 * Designer code-behind that loads its markup and exposes a file-dialog filter string for Excel
 * workbooks.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Windows;
using UiPath.Activities.Presentation;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design
{
    public partial class ExcelApplicationScopeDesigner
    {
        public string ExcelFilter
        {
            get
            {
                // Joins the localized description with the xls, xlsx, xlsm and xlsb patterns in
                // the "Description|patterns" form that file dialog filters take.
                return UiPath_Excel_Activities_Design.ExcelFilter + "|*.xls;*.xlsx;*.xlsm;*.xlsb";
            }
        }
        public ExcelApplicationScopeDesigner()
        {
            InitializeComponent();
        }
    }
}
