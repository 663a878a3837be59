/*
 * Hosts the upgrade wizard and trims it once the control loads. The identity page and the storage
 * page are each removed when the OrchestratorProductViewModel in DataContext reports that no
 * change is needed. The remaining pages' Back buttons and NextPage links are then adjusted so
 * navigation skips the removed pages. Each time the control becomes visible, the wizard returns to
 * its first page.
 */
using System.Windows;
using System.Windows.Controls;
using WellaVan.UI.ViewModels.Orchestrator;

namespace UiPath.Bootstrapper.UI.Components.Orchestrator
{
	public partial class OrchestratorUpgradeConfiguration : UserControl
	{
		public OrchestratorUpgradeConfiguration()
		{
			InitializeComponent();
			Loaded += OrchestratorUpgradeConfiguration_Loaded;
			IsVisibleChanged += OrchestratorUpgradeConfiguration_IsVisibleChanged;
		}

		private void OrchestratorUpgradeConfiguration_Loaded(object sender, RoutedEventArgs e)
		{
			// Expects DataContext to already be an OrchestratorProductViewModel when Loaded fires.
			OrchestratorProductViewModel orchestratorProductViewModel = DataContext as OrchestratorProductViewModel;

			if (!orchestratorProductViewModel.IdentityRequiresWizardConfigurationChange)
			{
				RemoveIdentityWizardPage();
			}

			// Identity removal runs first, so RemoveStorageWizardPage can check whether the
			// identity page is still present when it relinks pages.
			if (!orchestratorProductViewModel.StorageRequiresWizardConfigurationChange)
			{
				RemoveStorageWizardPage();
			}
		}

		private void OrchestratorUpgradeConfiguration_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue && wizard.HasItems)
			{
				wizard.GoToPage(wizard.Items[0] as ActiproSoftware.Windows.Controls.Wizard.WizardPage);
			}
		}

		private void RemoveIdentityWizardPage()
		{
			wizard.Items.Remove(identityServerSettingsPage);

			// Without the identity page, storage is treated as the first page, so its Back button
			// is disabled and hidden.
			storageSettingsPage.BackButtonEnabled = false;
			storageSettingsPage.BackButtonVisible = false;

			// Reselects index 0 so the wizard does not stay on the removed page.
			wizard.SelectedIndex = 0;
		}

		private void RemoveStorageWizardPage()
		{
			wizard.Items.Remove(storageSettingsPage);

			if (wizard.Items.Contains(identityServerSettingsPage))
			{
				// The identity page remains, so its NextPage is set by name to the additional
				// tools page, skipping the removed storage page.
				identityServerSettingsPage.NextPage = additionalToolsSettingsPage.Name;
			}
			else
			{
				// Both pages are gone, so additional tools is treated as the first page and loses
				// its Back button.
				additionalToolsSettingsPage.BackButtonEnabled = false;
				additionalToolsSettingsPage.BackButtonVisible = false;
			}

			wizard.SelectedIndex = 0;
		}
	}
}
