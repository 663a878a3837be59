/*
 * Designer for FindReplaceValueX. Once InitializeComponent creates comboBoxOperation, that combo
 * is passed to SetDescriptions with the FindReplaceOptions enum.
 */
using System.Activities.Presentation;
using static UiPath.Excel.Activities.Design.Common.LocalizedComboBox;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class FindReplaceValueXDesigner : ActivityDesigner
    {
        public FindReplaceValueXDesigner()
        {
            InitializeComponent();
            SetDescriptions<UiPath.Excel.FindReplaceOptions>(comboBoxOperation);
        }
    }
}
