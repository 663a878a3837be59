/*
 * Asks the user whether to accept an SSH host key or an X.509 certificate, using Title as the
 * dialog caption. Each method builds display text, asks through the message-box service, writes
 * the identity and result to the trace log, and accepts only when the result equals true.
 */
using System.Linq;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;


namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public class AcceptCertificateUiService : IAcceptCertificateUiService
    {
        private readonly IMessageBoxService _messageBoxService;
        public string Title { get; set; }

        public AcceptCertificateUiService(IMessageBoxService messageBoxService)
        {
            _messageBoxService = messageBoxService;
        }


        /// <inheritdoc />
        public bool PromptAcceptSshCertificate(SshCertificateInfo info)
        {
            // Hash bytes become dash-separated uppercase hex, for example bytes 10 and 255 give
            // "0A-FF"; this text is shown in the prompt and written to the trace log.
            var hashDisplay = $"{info.HashName} {string.Join("-", info.Hash.Select(c => c.ToString("X2")))}";
            var promptResult = _messageBoxService.ShowQuestion(string.Format(LocalizationResources.Resources.AcceptSshCertificateQuestion, info.Host) + "\n\n" + hashDisplay, Title);
            System.Diagnostics.Trace.WriteLine($"Certificate {(info.Host)} {hashDisplay} prompt result: {promptResult}");
            // Only a true result accepts; any other result rejects.
            return promptResult == true;
        }

        /// <inheritdoc />
        public bool PromptAcceptX509Certificate(X509CertificateInfo info)
        {
            // This fingerprint text goes only to the trace log; the prompt itself shows the name
            // and expiration date.
            var fingerprint = $"{info.Name} issued by {info.Issuer} with fingerprint {info.Fingerprint}";
            var promptResult = _messageBoxService.ShowQuestion(string.Format(LocalizationResources.Resources.AcceptCertificateQuestion, info.Name, info.ExpirationDate), Title);
            System.Diagnostics.Trace.WriteLine($"Certificate {fingerprint} prompt result: {promptResult}");
            return promptResult == true;
        }
    }
}
