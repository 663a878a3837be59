/*
 * Hosts a wizard and moves it to its first page whenever the control becomes visible and the
 * wizard has pages. Unlike OrchestratorUpgradeConfiguration, it removes no pages.
 */
using System.Windows;
using System.Windows.Controls;
using WellaVan.UI.ViewModels.Orchestrator;

namespace UiPath.Bootstrapper.UI.Components.Orchestrator
{
	public partial class OrchestratorUpgradeConfigurationSecondary : UserControl
	{
		public OrchestratorUpgradeConfigurationSecondary()
		{
			InitializeComponent();
			IsVisibleChanged += OrchestratorUpgradeConfigurationSecondary_IsVisibleChanged;
		}

		private void OrchestratorUpgradeConfigurationSecondary_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Acts only on becoming visible; hiding the control keeps the current page.
			if ((bool)e.NewValue && wizard.HasItems)
			{
				wizard.GoToPage(wizard.Items[0] as ActiproSoftware.Windows.Controls.Wizard.WizardPage);
			}
		}
	}
}
