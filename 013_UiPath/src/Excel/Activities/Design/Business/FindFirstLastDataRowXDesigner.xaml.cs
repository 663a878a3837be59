/*
 * Designer for FindFirstLastDataRowX. After loading its XAML, it passes the named combo box to
 * SetDescriptions with the LastRowConfiguration enum.
 */
using System.Activities.Presentation;
using static UiPath.Excel.Activities.Design.Common.LocalizedComboBox;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class FindFirstLastDataRowXDesigner : ActivityDesigner
    {
        public FindFirstLastDataRowXDesigner()
        {
            InitializeComponent();
            SetDescriptions<UiPath.Excel.LastRowConfiguration>(LastRowConfigurationCombo);
        }
    }
}
