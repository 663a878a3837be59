/*
 * Reads a CMS signature file and returns the certificate of the first signer that both has a
 * thumbprint listed in PackageCacheService.KnownThumbPrints and has a signature that verifies. A
 * signer is skipped if it has no certificate, has an unknown thumbprint, or fails verification,
 * and the method returns false when no signer qualifies.
 */
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace UiPath.Studio.Platform.Updater.Services
{
    public sealed class FileCertificatePublicKeyProvider : IFileCertificatePublicKeyProvider
    {
        private readonly IFileSystem _fileSystem;

        public FileCertificatePublicKeyProvider(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public bool TryGetKnownCertificate(string nugetSignatureFile, out X509Certificate2? certificate)
        {
            var signatureFileContent = _fileSystem.File.ReadAllBytes(nugetSignatureFile);
            var signedCms = new SignedCms();
            // Malformed content makes Decode throw, and the throw is not caught here;
            // PackageCacheService.CheckNugetPackageSignature turns it into a failed check.
            signedCms.Decode(signatureFileContent);

            certificate = null;
            foreach (var signer in signedCms.SignerInfos)
            {
                var signerCertificate = signer.Certificate;
                if (signerCertificate is null || !PackageCacheService.KnownThumbPrints.Contains(signerCertificate.Thumbprint))
                {
                    continue;
                }

                try
                {
                    // Only the signature itself is verified here, and the certificate is accepted
                    // because its thumbprint matched above.
                    signer.CheckSignature(verifySignatureOnly: true);
                }
                catch (CryptographicException)
                {
                    continue;
                }

                certificate = signerCertificate;
                break;
            }

            return certificate is not null;
        }
    }
}
