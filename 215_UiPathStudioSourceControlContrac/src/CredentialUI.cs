/*
 * Settable data classes: certificate details handed to a prompt for acceptance, and the optional
 * token-mode flag for basic authentication.
 */
namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public class X509CertificateInfo
    {
        public string ExpirationDate { get; set; }

        public string Fingerprint { get; set; }

        public string Issuer { get; set; }

        public string Name { get; set; }
    }

    public class SshCertificateInfo
    {
        public byte[] Hash { get; set; }

        public string HashName { get; set; }

        public string Host { get; set; }
    }

    public class BasicAuthenticationOptions : IBasicAuthenticationOptions
    {
        /// <summary>
        /// Null means no preference between password and token mode, following the interface's
        /// rules.
        /// </summary>
        public bool? HasTokenMode { get; set; }
    }
}
