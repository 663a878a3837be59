/*
 * Code-behind for a wizard page whose layout comes from its XAML; it adds no behaviour of its own.
 */
using ActiproSoftware.Windows.Controls.Wizard;

namespace UiPath.Bootstrapper.UI.Components.Orchestrator
{
    /// <summary>
    /// Interaction logic for IisSettingsPage.xaml
    /// </summary>
    public partial class IisSettingsPage : WizardPage
    {
        public IisSettingsPage()
        {
            // Builds the controls declared in the XAML, so named elements exist only after this
            // call returns.
            this.InitializeComponent();
        }
    }
}
