/*
 * Checks certificates from the LocalMachine\My store or from a website binding, and writes the
 * findings as JSON to the output file. The signing check runs only when a signing thumbprint is
 * given. The trust and private-key checks run when a trust thumbprint or a website name is given.
 * Response fields stay false or null for any check that is skipped or whose certificate is not
 * found. The command returns 0 whatever it finds, so callers read the JSON rather than the exit
 * code.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using UiPath.Bootstrapper.CommandExecuter.Options;
using UiPath.Bootstrapper.CommandExecuter.Response;
using UiPath.Common;
using UiPath.Common.Helpers;
using UiPath.Common.Resources;

namespace UiPath.Bootstrapper.CommandExecuter.Commands
{
    class ValidateCertificatesCommand : CommandBase
    {
        public ValidateCertificatesCommand(ValidateCertificatesOptions options) : base(options) { }

        private ValidateCertificatesOptions Options => _options as ValidateCertificatesOptions;

        protected override int ExecuteCommand()
        {
            CommandExecuterResponse response = new CommandExecuterResponse();
            // Skipped entirely when no signing thumbprint is given, which leaves
            // CertificateSingingOk false.
            if (!string.IsNullOrWhiteSpace(Options.SigningCertificateThumbprint))
            {
                // The flag is copied only when the certificate was found; a failed lookup leaves
                // it at its default, false.
                if (ValidateSigningCertificate(out bool canSign))
                {
                    response.CertificateSingingOk = canSign;
                }
            }
            if (!string.IsNullOrWhiteSpace(Options.TrustCertificateThumbprint) || !string.IsNullOrWhiteSpace(Options.WebsiteName))
            {
                // When both a trust thumbprint and a website name are given,
                // ValidateSSLCertificate uses the thumbprint and ignores the website name.
                if (ValidateSSLCertificate(out var details, out bool isTrusted, out bool hasPrivateKey, out var certThumb))
                {
                    response.WebsiteCertificateThumbprint = certThumb;
                    response.CertificatePrivateKeyOk = hasPrivateKey;
                    response.CertificateTrustOk = isTrusted;
                    response.CertificateTrustWarnDetails = details;
                }
            }
            // Written even when no check ran, in which case every field holds its default.
            WriteOutput(response);
            return 0;
        }

        private void WriteOutput(CommandExecuterResponse response)
        {
            try
            {
                // Overwrites any existing file. A failed write is only logged, so the command
                // still returns 0 and the caller gets no new output.
                File.WriteAllText(Options.OutputFile, JsonConvert.SerializeObject(response));
            }
            catch (Exception e)
            {
                _log.Error(e, $"Could not write output data to \"{Options.OutputFile}\".");
            }
        }

        /// <summary>
        /// Returns false only when the certificate cannot be found; canSign then stays true but is
        /// not copied to the response. Returns true with canSign false when the certificate is
        /// found but has no private key.
        /// </summary>
        private bool ValidateSigningCertificate(out bool canSign)
        {
            canSign = true;
            LocalizedString errorMessage = default;
            var certificate = CertificateHelper.GetBySubjectOrThumbprint(Options.SigningCertificateThumbprint, StoreLocation.LocalMachine, StoreName.My, out errorMessage);
            if (certificate == null)
            {
                _log.Error(errorMessage.InvariantValue);
                return false;
            }

            var certificateHelper = new CertificateHelper(certificate);
            if (!certificateHelper.HasPrivateKey)
            {
                _log.Error(Strings.GetCertificateCannotSign(Options.SigningCertificateThumbprint).InvariantValue);
                canSign = false;
            }

            return true;
        }

        /// <summary>
        /// The flags start true and each failed check clears one, so trust and private key are
        /// judged separately and both can be reported false at once. Returns false only when no
        /// certificate is found, and the caller then ignores every out value.
        /// </summary>
        private bool ValidateSSLCertificate(out string details, out bool isTrusted, out bool hasPrivateKey, out string certificateThumbprint)
        {
            isTrusted = true;
            hasPrivateKey = true;
            details = string.Empty;

            X509Certificate2 certificate;
            LocalizedString errMessage = default;

            if (!string.IsNullOrWhiteSpace(Options.TrustCertificateThumbprint))
            {
                // The thumbprint reported back is the one supplied on the command line, not one
                // read from the certificate.
                certificateThumbprint = Options.TrustCertificateThumbprint;
                certificate = CertificateHelper.GetBySubjectOrThumbprint(Options.TrustCertificateThumbprint, StoreLocation.LocalMachine, StoreName.My, out errMessage);
                if (certificate == null)
                {
                    _log.Error(errMessage.InvariantValue);
                    return false;
                }
            }
            else
            {
                certificate = CertificateHelper.GetByWebsiteName(Options.WebsiteName);
                // Here the reported thumbprint comes from the certificate bound to the website, or
                // is null when none is found.
                certificateThumbprint = certificate?.Thumbprint;

                if (certificate == null)
                {
                    var message = Strings.GetCouldNotFindSSLCertificate(Options.WebsiteName);
                    _log.Error(message);
                    return false;
                }
            }

            var cerificateHelper = new CertificateHelper(certificate);

            // details starts empty and is passed by reference so the trust check can fill it; it
            // becomes CertificateTrustWarnDetails in the response.
            if (!cerificateHelper.IsTrustedFullDetails(ref details))
            {
                _log.Error(Strings.GetCertificateNotTrusted(certificate.Thumbprint).InvariantValue);
                isTrusted = false;
            }

            if (!cerificateHelper.HasPrivateKey)
            {
                _log.Error(Strings.GetCertificateDoesNotHavePrivateKey(certificate.Subject, certificate.Thumbprint).InvariantValue);
                hasPrivateKey = false;
            }

            return true;
        }
    }
}
