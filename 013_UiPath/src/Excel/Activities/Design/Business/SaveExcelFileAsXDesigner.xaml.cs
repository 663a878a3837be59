/*
 * Builds the save-as designer's XAML view, then fills its SaveAsType combo box with localized
 * descriptions of the ExcelSaveAsType values, which needs the control created first.
 */
using System.Windows;
using UiPath.Excel.Activities.Business;
using UiPath.Shared.Activities.Design;
using UiPath.Excel.Activities.Design.Common;
using UiPath.Excel;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class SaveExcelFileAsXDesigner
    {
        public SaveExcelFileAsXDesigner()
        {
            InitializeComponent();
            LocalizedComboBox.SetDescriptions<ExcelSaveAsType>(SaveAsType);
        }
    }
}
