/*
 * A wizard page where choosing the application pool identity decides whether a password input is
 * wanted. The radio list's selection handler sets ShowAppPoolPasswordInput, a dependency property
 * the markup can bind to.
 */
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Wizard;
using UiPath.Bootstrapper.UI.Enums;

namespace UiPath.Bootstrapper.UI.Components.Orchestrator
{
    /// <summary>
    /// Interaction logic for IdentityServerSettingsPage.xaml
    /// </summary>
    public partial class IdentityServerSettingsPage : WizardPage
    {
        public bool ShowAppPoolPasswordInput
        {
            get => (bool)GetValue(ShowAppPoolPasswordInputProperty);
            set => SetValue(ShowAppPoolPasswordInputProperty, value);
        }

        /// <summary>
        /// Defaults to false, so the flag stays off until CustomAccount is picked.
        /// </summary>
        public static readonly DependencyProperty ShowAppPoolPasswordInputProperty =
            DependencyProperty.Register(nameof(ShowAppPoolPasswordInput), typeof(bool), typeof(IdentityServerSettingsPage), new PropertyMetadata(false));

        public IdentityServerSettingsPage()
        {
            InitializeComponent();
        }

        private void ApplicationPoolAuthentication_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var radioList = sender as RadioButtonList;
            // A null selection leaves the flag as it was. Any other value is unboxed directly to
            // the enum, so the list's values must be ApplicationPoolAuthentication.
            if (radioList.SelectedValue != null)
            {
                var authType = (ApplicationPoolAuthentication)radioList.SelectedValue;

                // True only for CustomAccount; picking any other identity turns the flag off
                // again.
                ShowAppPoolPasswordInput = authType == ApplicationPoolAuthentication.CustomAccount;
            }
        }
    }
}
