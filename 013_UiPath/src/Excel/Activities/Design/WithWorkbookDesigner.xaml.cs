/*
 * Designer code-behind that builds its XAML view and exposes a file-dialog filter for Excel
 * workbook extensions.
 */
using System.Activities;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.View;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design
{
    public partial class WithWorkbookDesigner
    {
        /// <summary>
        /// Follows the dialog filter form: localized label, a pipe, then semicolon-separated
        /// patterns.
        /// </summary>
        public string ExcelFilter => UiPath_Excel_Activities_Design.ExcelFilter + "|*.xls;*.xlsx;*.xlsm;*.xlsb";

        public WithWorkbookDesigner()
        {
            InitializeComponent();
        }
    }
}
