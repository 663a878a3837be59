/*
 * Loads the designer's XAML components, then passes the SaveAsType control to
 * LocalizedComboBox.SetDescriptions for the PresentationSaveAsType enum; that order matters
 * because SaveAsType exists only after the XAML is loaded.
 */
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows.Controls;
using UiPath.Activities.Presentation;
using UiPath.Presentations;
using UiPath.Shared.Activities.Design.Localization;

namespace UiPath.Presentations.Activities.Design.Interop
{
    public partial class SavePresentationFileAsDesigner
    {
        public SavePresentationFileAsDesigner()
        {
            this.InitializeComponent();
            LocalizedComboBox.SetDescriptions<PresentationSaveAsType>(this.SaveAsType);
        }
    }
}
