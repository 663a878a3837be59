/*
 * Code-behind for ExcelCreatePivotTableXDesigner; its constructor only calls InitializeComponent
 * to load the layout from the XAML.
 */
using System.Activities.Presentation.Model;
using System.Windows.Controls;
using UiPath.Excel.Activities.Business;
using UiPath.Shared.Activities.Design;

namespace UiPath.Excel.Activities.Design
{
    public partial class ExcelCreatePivotTableXDesigner
    {
        public ExcelCreatePivotTableXDesigner()
        {
            InitializeComponent();
        }
    }
}
