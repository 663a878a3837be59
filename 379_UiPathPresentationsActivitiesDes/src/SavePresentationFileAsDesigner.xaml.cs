/*
 * Designer for save-as; after loading its layout, it gives the SaveAsType control descriptions
 * from PresentationSaveAsType.
 */
using UiPath.Shared.Activities.Design.Localization;

namespace UiPath.Presentations.Activities.Design;

public partial class SavePresentationFileAsDesigner
{
	public SavePresentationFileAsDesigner()
	{
		InitializeComponent();
		this.SaveAsType.SetDescriptions<PresentationSaveAsType>();
	}
}
