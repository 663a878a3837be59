/*
 * Builds the chart-title designer's XAML view; the constructor only calls InitializeComponent and
 * adds nothing.
 */
using System.Windows;
using UiPath.Excel.Activities.Business;
using UiPath.Shared.Activities.Design;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class ModifyChartTitleDesigner
    {
        public ModifyChartTitleDesigner()
        {
            InitializeComponent();
        }
    }
}
