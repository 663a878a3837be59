/*
 * Code-behind for the ExcelCreatePivotTableXv2Designer partial class; its constructor only calls
 * InitializeComponent, which loads the layout declared in the matching XAML.
 */
using System.Activities.Presentation.Model;
using UiPath.Excel.Activities.Business;
using UiPath.Shared.Activities.Design;

namespace UiPath.Excel.Activities.Design
{
    /// <summary>
    /// Interaction logic for ExcelCreatePivotTableXv2Designer.xaml
    /// </summary>
    public partial class ExcelCreatePivotTableXv2Designer
    {
        public ExcelCreatePivotTableXv2Designer()
        {
            InitializeComponent();
        }
    }
}
