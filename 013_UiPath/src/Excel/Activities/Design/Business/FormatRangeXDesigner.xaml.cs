/*
 * Designer whose button opens FormatRangeWizard on the activity's Format, Alignment and Font
 * properties, with OK and Cancel buttons.
 */
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class FormatRangeXDesigner
    {
        public FormatRangeXDesigner()
        {
            InitializeComponent();
        }

        private void SetFormat_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            new FormatRangeWizard(ModelItem, "Format", "Alignment", "Font").ShowOkCancel();
        }
    }
}
