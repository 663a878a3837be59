/*
 * Code-behind for an activity designer that loads its XAML and then fills the action combo box
 * with localized ZIndexChangeType descriptions.
 */
using System.Activities.Presentation;
using UiPath.Shared.Activities.Design.Localization;

namespace UiPath.Presentations.Activities.Design
{
    public partial class ZIndexFormatSlideModificationDesigner : ActivityDesigner
    {
        public ZIndexFormatSlideModificationDesigner()
        {
            InitializeComponent();
            LocalizedComboBox.SetDescriptions<ZIndexChangeType>(ActionType);
        }
    }
}
