/*
 * Designer code-behind for the add-text-to-slide activity; its constructor only loads the XAML
 * layout.
 */
using UiPath.Activities.Contracts;
using UiPath.Core;

namespace UiPath.Presentations.Activities.Design;

public partial class PptDocumentAddTextToSlideDesigner
{
	public PptDocumentAddTextToSlideDesigner()
	{
		InitializeComponent();
	}
}
