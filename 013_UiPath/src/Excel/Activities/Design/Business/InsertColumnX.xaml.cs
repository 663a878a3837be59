/*
 * Designer that loads its XAML and fills the relative-position combo box from
 * ColumnRelativePosition. Its button opens a FormatWizard on the ColumnFormat property.
 */
using UiPath.Excel.Activities.Design.Common;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class InsertColumnXDesigner
    {
        public InsertColumnXDesigner()
        {
            InitializeComponent();
          
            // Must run after InitializeComponent, which creates RelativePositionCombo.
            RelativePositionCombo.SetDescriptions<UiPath.Excel.ColumnRelativePosition>();
        }

        private void SetFormat_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            new FormatWizard(ModelItem, "ColumnFormat").ShowOkCancel();
        }
    }
}
