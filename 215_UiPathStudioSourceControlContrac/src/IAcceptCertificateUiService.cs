/*
 * Asks the user about an SSH or an X.509 certificate, and each prompt returns the answer as a
 * bool.
 */
namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IAcceptCertificateUiService
    {
        string Title { get; set; }

        bool PromptAcceptSshCertificate(SshCertificateInfo info);

        bool PromptAcceptX509Certificate(X509CertificateInfo info);
    }
}
