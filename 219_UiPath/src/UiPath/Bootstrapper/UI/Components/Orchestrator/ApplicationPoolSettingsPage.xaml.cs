/*
 * Wizard page that exposes a bindable flag, ShowAppPoolPasswordInput, which the authentication
 * selection handler sets to true only while CustomAccount is the chosen application pool
 * authentication.
 */
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Wizard;
using UiPath.Bootstrapper.UI.Enums;

namespace UiPath.Bootstrapper.UI.Components.Orchestrator
{
	public partial class ApplicationPoolSettingsPage : WizardPage
	{
		/// <summary>
		/// Defaults to false, so the password input starts hidden until a selection arrives.
		/// </summary>
		public static readonly DependencyProperty ShowAppPoolPasswordInputProperty = DependencyProperty.Register(nameof(ShowAppPoolPasswordInput), typeof(bool), typeof(ApplicationPoolSettingsPage), new PropertyMetadata(false));

		public bool ShowAppPoolPasswordInput
		{
			get { return (bool)GetValue(ShowAppPoolPasswordInputProperty); }
			set { SetValue(ShowAppPoolPasswordInputProperty, value); }
		}

		public ApplicationPoolSettingsPage()
		{
			InitializeComponent();
		}

		private void ApplicationPoolAuthentication_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// If the sender is not a RadioButtonList, or its selected value is not an
			// ApplicationPoolAuthentication, the flag is left as it was.
			if (sender is RadioButtonList list && list.SelectedValue is ApplicationPoolAuthentication poolAuthentication)
			{
				ShowAppPoolPasswordInput = poolAuthentication == ApplicationPoolAuthentication.CustomAccount;
			}
		}
	}
}
