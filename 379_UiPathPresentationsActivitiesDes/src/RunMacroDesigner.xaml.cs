using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Design.View;
using UiPath.Shared.Activities.Design.Services;

namespace UiPath.Presentations.Activities.Design;
public partial class RunMacroDesigner
{
	/// <summary>
	/// Designer for the run-macro activity; the controls come from the XAML.
	/// </summary>
	public RunMacroDesigner()
	{
		InitializeComponent();
	}
}
