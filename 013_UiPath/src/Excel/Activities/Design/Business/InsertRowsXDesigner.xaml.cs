/*
 * After the XAML loads, fills the position combo box with localized descriptions of the
 * InsertRowPosition values.
 */
using UiPath.Excel.Activities.Design.Common;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class InsertRowsXDesigner
    {
        public InsertRowsXDesigner()
        {
            InitializeComponent();
            LocalizedComboBox.SetDescriptions<InsertRowPosition>(PositionComboBox);
        }
    }
}
