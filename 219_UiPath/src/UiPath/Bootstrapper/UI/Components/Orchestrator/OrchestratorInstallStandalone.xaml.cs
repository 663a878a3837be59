/*
 * Hosts a wizard and sends it back to its first page each time the control becomes visible, so
 * reopening the control starts from the beginning.
 */
using System.Windows;
using System.Windows.Controls;
using WellaVan.UI.ViewModels.Orchestrator;

namespace UiPath.Bootstrapper.UI.Components.Orchestrator
{
	public partial class OrchestratorInstallStandalone : UserControl
	{
		public OrchestratorInstallStandalone()
		{
			InitializeComponent();
			IsVisibleChanged += OrchestratorInstallConfiguration_IsVisibleChanged;
		}

		private void OrchestratorInstallConfiguration_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Acts only on becoming visible and only if the wizard has pages; hiding the control
			// keeps the current page.
			if ((bool)e.NewValue && wizard.HasItems)
			{
				wizard.GoToPage(wizard.Items[0] as ActiproSoftware.Windows.Controls.Wizard.WizardPage);
			}
		}
	}
}
