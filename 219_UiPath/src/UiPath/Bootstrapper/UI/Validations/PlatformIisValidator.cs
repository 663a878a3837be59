using System;
using System.Security.Cryptography.X509Certificates;
using UiPath.Bootstrapper.UI.CommandExecuter;
using UiPath.Common;
using UiPath.Common.Helpers;
using UiPath.Common.Resources;
using UiPath.Common.Validations;

namespace UiPath.Bootstrapper.UI.Validations
{
    /// <summary>
    /// Certificate checks of the server install. The certificate is looked up in the machine's
    /// personal store by subject or thumbprint; the checks that need administrator rights (private
    /// key, trust, the website's binding) run in the command executer program found in
    /// commandExecuterLocation. A false result comes with the problem; warnings don't block.
    /// </summary>
    public static class PlatformIisValidator
    {
        public const int MinimumPublicKeySize = 2048;

        /// <summary>
        /// The SSL certificate of a first install: it must have a private key; an untrusted
        /// certificate or one that doesn't name the host gives a warning.
        /// </summary>
        public static bool ValidateCertificateSimple(string certificateIdentifier, string hostName, string commandExecuterLocation, out LocalizedString error, out LocalizedString warning)
        {
            warning = LocalizedString.EmptyString;
            if (!TryFind(certificateIdentifier, out var certificate, out error))
            {
                return false;
            }

            var response = new CommandExecuterWrapper().ValidateFirstInstallSSLCertificate(certificate, commandExecuterLocation);
            if (!response.CertificatePrivateKeyOk)
            {
                error = Strings.GetCertificateDoesNotHavePrivateKey(certificate.Subject, certificate.Thumbprint);
                return false;
            }

            if (!response.CertificateTrustOk)
            {
                warning = Strings.GetSslCertificateNotTrustedAndOrWontWork(certificate.Subject, certificate.Thumbprint);
            }
            else if (!new CertificateHelper(certificate).IsUrlDnsNameMatch("https://" + hostName))
            {
                warning = Strings.CertificateDNSWebsiteHostNoMatch;
            }

            return true;
        }

        /// <summary>
        /// A certificate that is in date and has a key of at least MinimumPublicKeySize bits; an
        /// untrusted one gives a warning.
        /// </summary>
        public static bool ValidateCertificateComplex(string certificateIdentifier, out LocalizedString problem, out LocalizedString warnings)
        {
            warnings = LocalizedString.EmptyString;
            if (!TryFind(certificateIdentifier, out var certificate, out problem))
            {
                return false;
            }

            if (certificate.NotAfter < DateTime.Now || certificate.NotBefore > DateTime.Now)
            {
                problem = Strings.GetCertificateExpired(certificate.Subject);
                return false;
            }

            if (certificate.PublicKey.Key.KeySize < MinimumPublicKeySize)
            {
                problem = Strings.GetCertificatePublicKeySizeInvalid(certificate.Subject, MinimumPublicKeySize.ToString());
                return false;
            }

            var details = string.Empty;
            if (!new CertificateHelper(certificate).IsTrustedFullDetails(ref details))
            {
                warnings = Strings.GetCertificateNotTrusted(certificate.Subject);
            }

            return true;
        }

        /// <summary>
        /// On upgrade: the signing certificate can sign, and the certificate bound to the
        /// website has its private key; an untrusted website certificate, or one that doesn't name
        /// the public address, gives a warning.
        /// </summary>
        public static bool ValidateSSLPrivateKeyByWebsite(string certificateIdentifier, string websiteName, string publicUrl, string commandExecuterLocation, out LocalizedString problem, out LocalizedString warnings)
        {
            warnings = LocalizedString.EmptyString;
            if (!TryFind(certificateIdentifier, out var certificate, out problem))
            {
                return false;
            }

            var response = new CommandExecuterWrapper().ValidateUpgradeCertificates(certificate, websiteName, commandExecuterLocation);
            if (!response.CertificateSingingOk)
            {
                problem = Strings.GetCertificateCannotSign(certificate.Subject);
                return false;
            }

            if (string.IsNullOrEmpty(response.WebsiteCertificateThumbprint))
            {
                problem = Strings.GetCouldNotFindSSLCertificate(websiteName);
                return false;
            }

            if (!response.CertificatePrivateKeyOk)
            {
                problem = Strings.GetCertificateDoesNotHavePrivateKey(websiteName, response.WebsiteCertificateThumbprint);
                return false;
            }

            if (!response.CertificateTrustOk)
            {
                warnings = Strings.GetSslCertificateNotTrustedAndOrWontWork(websiteName, response.WebsiteCertificateThumbprint);
            }
            else if (IisValidator.ValidatePublicUrlAgainstCertificate(response.WebsiteCertificateThumbprint, publicUrl, out _, out var urlWarning) && !urlWarning.IsEmpty)
            {
                warnings = urlWarning;
            }

            return true;
        }

        /// <summary>
        /// The signing certificate has a private key to sign with.
        /// </summary>
        public static bool ValidateSigningByThumbprint(string certificateIdentifier, string commandExecuterLocation, out LocalizedString problem)
        {
            if (!TryFind(certificateIdentifier, out var certificate, out problem))
            {
                return false;
            }

            if (!new CommandExecuterWrapper().ValidateFirstInstallSigningCertificate(certificate, commandExecuterLocation).CertificateSingingOk)
            {
                problem = Strings.GetCertificateCannotSign(certificate.Subject);
                return false;
            }

            return true;
        }

        private static bool TryFind(string certificateIdentifier, out X509Certificate2 certificate, out LocalizedString problem)
        {
            certificate = CertificateHelper.GetBySubjectOrThumbprint(certificateIdentifier, StoreLocation.LocalMachine, StoreName.My, out problem);
            return certificate != null;
        }
    }
}
