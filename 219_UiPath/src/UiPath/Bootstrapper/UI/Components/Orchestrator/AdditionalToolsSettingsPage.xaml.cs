/*
 * A wizard page whose install check boxes drive detail expanders: checking a tool's option expands
 * its settings section, and unchecking collapses it again.
 */
using System.Windows;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Wizard;

namespace UiPath.Bootstrapper.UI.Components.Orchestrator
{
    /// <summary>
    /// Interaction logic for AdditionalToolsSettingsPage.xaml
    /// </summary>
    public partial class AdditionalToolsSettingsPage : WizardPage
    {
        public AdditionalToolsSettingsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each Checked and Unchecked pair, wired from the markup, keeps one expander in step with
        /// its box.
        /// </summary>
        private void InstallInsights_Checked(object sender, RoutedEventArgs e)
        {
            insightsExpander.IsExpanded = true;
        }

        private void InstallInsights_Unchecked(object sender, RoutedEventArgs e)
        {
            insightsExpander.IsExpanded = false;
        }

        private void InstallTestAutomation_Checked(object sender, RoutedEventArgs e)
        {
            testAutomationExpander.IsExpanded = true;
        }

        private void InstallTestAutomation_Unchecked(object sender, RoutedEventArgs e)
        {
            testAutomationExpander.IsExpanded = false;
        }
    }
}
