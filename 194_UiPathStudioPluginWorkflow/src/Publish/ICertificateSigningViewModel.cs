/*
 * Publish page that holds a certificate path and its password as a SecureString, and reports
 * errors through IDataErrorInfo.
 */
using System.Security;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    internal interface ICertificateSigningViewModel : IBasePublishWizardPageViewModel, System.ComponentModel.IDataErrorInfo
    {
        string CertificatePath { get; set; }

        SecureString CertificatePassword { get; set; }
    }
}
