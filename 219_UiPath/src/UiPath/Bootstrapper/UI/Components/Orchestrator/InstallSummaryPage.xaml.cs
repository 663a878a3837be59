/*
 * Wizard page whose code only loads its XAML-defined content.
 */
using ActiproSoftware.Windows.Controls.Wizard;

namespace UiPath.Bootstrapper.UI.Components.Orchestrator
{
	public partial class InstallSummaryPage : WizardPage
	{
		public InstallSummaryPage()
		{
			InitializeComponent();
		}
	}
}
