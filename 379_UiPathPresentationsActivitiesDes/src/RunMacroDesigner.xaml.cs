/*
 * Designer for the run-macro activity; its constructor only loads the XAML layout.
 */
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Design;

namespace UiPath.Presentations.Activities.Design;
public partial class RunMacroDesigner
{
	public RunMacroDesigner()
	{
		InitializeComponent();
	}
}
