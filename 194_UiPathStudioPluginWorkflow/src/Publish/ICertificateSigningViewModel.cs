using System.Security;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    internal interface ICertificateSigningViewModel : IBasePublishWizardPageViewModel
    {
        string CertificatePath { get; set; }

        /// <summary>
        /// The password is kept as a SecureString.
        /// </summary>
        SecureString CertificatePassword { get; set; }
    }
}
