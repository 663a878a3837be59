/*
 * Designer for a single run-macro argument; its constructor only loads the XAML layout.
 */
namespace UiPath.Presentations.Activities.Design;
public partial class RunMacroArgumentDesigner
{
	public RunMacroArgumentDesigner()
	{
		InitializeComponent();
	}
}
