/*
 * Code-behind for an activity designer that loads its XAML and then shows localized descriptions
 * in the insert-position combo box.
 */
using System.Activities.Presentation;
using UiPath.Shared.Activities.Design.Localization;

namespace UiPath.Presentations.Activities.Design
{
    /// <summary>
    /// Interaction logic for InsertSlideDesigner.xaml
    /// </summary>
    public partial class InsertSlideDesigner : ActivityDesigner
    {
        public InsertSlideDesigner()
        {
            InitializeComponent();
            // Fills the InsertPositionType combo box with localized descriptions of the
            // InsertPositionType enum values.
            LocalizedComboBox.SetDescriptions<InsertPositionType>(InsertPositionType);
        }
    }
}
