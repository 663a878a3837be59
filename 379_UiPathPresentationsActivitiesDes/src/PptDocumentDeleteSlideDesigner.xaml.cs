/*
 * Designer code-behind for the delete-slide activity; its constructor only loads the XAML layout.
 */
using UiPath.Activities.Contracts;
using UiPath.Core;

namespace UiPath.Presentations.Activities.Design;

public partial class PptDocumentDeleteSlideDesigner
{
	public PptDocumentDeleteSlideDesigner()
	{
		InitializeComponent();
	}
}
