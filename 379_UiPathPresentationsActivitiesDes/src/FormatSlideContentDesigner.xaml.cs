/*
 * Designer for a parent activity whose children are FormatSlideContentModification activities. The
 * constructor fills the add-modification combo box with localized descriptions of
 * FormatSlideContentModificationType. It then listens for selection changes. Each selection
 * appends a new child activity of the matching concrete type through AddChildActivity from the
 * base designer.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Shared.Activities.Design.Localization;
using System.Windows;
using System.Windows.Controls;
using UiPath.Shared.Activities.Design;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.XamlIntegration;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Metadata;

namespace UiPath.Presentations.Activities.Design
{
    /// <summary>
    /// Interaction logic for FormatSlideContentDesigner.xaml
    /// </summary>
    public partial class FormatSlideContentDesigner : ParentActivityDesignerForAbstractChildren<FormatSlideContentModification>
    {

        public FormatSlideContentDesigner()
        {
            InitializeComponent();
            // Descriptions must be set before the handler is attached, so populating the list does
            // not fire an add.
            LocalizedComboBox.SetDescriptions<FormatSlideContentModificationType>(AddModificationButton.ContentComboBox);
            AddModificationButton.ContentComboBox.SelectionChanged += ModificationOnSelectionChanged;
        }

        private void ModificationOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns when nothing is selected or the value is not a modification type, for
            // example when the selection is cleared.
            if (!(AddModificationButton.ContentComboBox.SelectedValue is FormatSlideContentModificationType selectedFormatSlideContentModificationType))
            {
                return;
            }
            // Maps ChangeShapeName, ZIndex and FontSize to their concrete child activities; any
            // other enum value adds nothing.
            switch (selectedFormatSlideContentModificationType)
            {
                case FormatSlideContentModificationType.ChangeShapeName:
                    AddChildActivity(new ChangeShapeNameSlideContentModification());
                    break;
                case FormatSlideContentModificationType.ZIndex:
                    AddChildActivity(new ZIndexFormatSlideModification());
                    break;
                case FormatSlideContentModificationType.FontSize:
                    AddChildActivity(new FontSizeFormatSlideContentModification());
                    break;
            }
        }
    }
}
