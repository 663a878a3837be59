/*
 * Result that ValidateCertificatesCommand serializes to JSON; fields for checks that did not run
 * keep their default, false or null.
 */
namespace UiPath.Bootstrapper.CommandExecuter.Response
{
    public class CommandExecuterResponse
    {
        public bool CertificateSingingOk { get; set; }
        public bool CertificateTrustOk { get; set; }
        public string WebsiteCertificateThumbprint { get; set; }
        public string CertificateTrustWarnDetails { get; set; }
        public bool CertificatePrivateKeyOk { get; set; }
    }
}
