/*
 * Designer for saving a presentation as PDF; the constructor only loads the XAML layout and does
 * no further setup.
 */
using UiPath.Shared.Activities;
using System.Activities.Presentation.PropertyEditing;
using UiPath.Shared.Activities.Design;
using UiPath.Activities.Contracts;
using UiPath.Core;

namespace UiPath.Presentations.Activities.Design;
public partial class SavePresentationAsPdfDesigner
{
	public SavePresentationAsPdfDesigner()
	{
		InitializeComponent();
	}
}
