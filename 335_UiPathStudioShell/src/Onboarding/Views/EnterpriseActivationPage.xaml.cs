/*
 * A page for entering an enterprise license. Once it loads, keyboard focus goes straight to the
 * license key text box.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Shell.Onboarding.Views
{
    /// <summary>
    /// Interaction logic for EnterpriseActivationPage.xaml
    /// </summary>
    public partial class EnterpriseActivationPage : UserControl, IPageControl
    {
        public EnterpriseActivationPage()
        {
            InitializeComponent();
        }

        private void EnterpriseActivationPage_Loaded(object sender, RoutedEventArgs e)
        {
            LicenseKeyTextBox.Focus();
        }
    }
}
