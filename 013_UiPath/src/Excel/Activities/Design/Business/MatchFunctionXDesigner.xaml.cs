/*
 * After the XAML loads, fills the match type combo box with localized descriptions of the
 * MatchType values.
 */
using UiPath.Excel.Activities.Design.Common;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class MatchFunctionXDesigner
    {
        public MatchFunctionXDesigner()
        {
            InitializeComponent();
            LocalizedComboBox.SetDescriptions<MatchType>(MatchTypeComboBox);
        }
    }
}
