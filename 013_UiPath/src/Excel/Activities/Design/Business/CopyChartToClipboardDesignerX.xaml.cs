/*
 * Designer code-behind that builds its XAML layout, then fills the relative-position combo box
 * with descriptions of the ExcelChartAction values.
 */
namespace UiPath.Excel.Activities.Design.Business
{
    public partial class CopyChartToClipboardDesignerX
    {
        public CopyChartToClipboardDesignerX()
        {
            this.InitializeComponent();
            UiPath.Excel.Activities.Design.Common.LocalizedComboBox.SetDescriptions<UiPath.Excel.ExcelChartAction>(this.RelativePositionCombo);
        }
    }
}
