namespace UiPath.Studio.Plugin.Workflow.Publish
{
    public partial class CertificateSigningPage
    {
        /// <summary>
        /// Wizard page for the signing certificate's path and password.
        /// </summary>
        public CertificateSigningPage()
        {
            InitializeComponent();
            // A SecureString does not bind; the page hands the box's password to its view model.
            CertificatePasswordBox.PasswordChanged += (_, _) =>
            {
                if (DataContext is ICertificateSigningViewModel viewModel)
                {
                    viewModel.CertificatePassword = CertificatePasswordBox.SecurePassword;
                }
            };
        }
    }
}
