/*
 * Imports the certificate that signed a given file into an X509 store supplied at construction.
 * Unsigned files are logged and skipped instead of failing the call. Only the public certificate
 * is written, and the store is opened, written and closed within a single call.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UiPath.Integration.OfficeExtensions.Utils.CertificateStore;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    internal class CertificateHelper : ICertificateHelper
    {
        private readonly ILogWriter _logWriter;
        private readonly IX509Store _certificateStoreWrapper;

        public CertificateHelper(ILogWriter logWriter, IX509Store certificateStoreWrapper)
        {
            _logWriter = logWriter;
            _certificateStoreWrapper = certificateStoreWrapper;
        }

        public void ImportSigningCertificate(string targetPath, string fileName)
        {
            // The path is joined with a single backslash; for example, "C:\Addin" and "X.dll" give
            // "C:\Addin\X.dll".
            var dllPath = targetPath + @"\" + fileName;

            _logWriter.Trace($"ImportSigningCertificate dllPath is {dllPath}");
            X509Certificate signerCertificate = null;
            try
            {
                try
                {
                    // A file without an Authenticode signature makes this throw
                    // CryptographicException, which is logged and leaves the certificate null.
                    signerCertificate = X509Certificate.CreateFromSignedFile(dllPath);
                }
                catch (CryptographicException e)
                {
                    _logWriter.Trace($"ImportSigningCertificate -  CreateFromSignedFile error: {e}");
                }

                if (signerCertificate == null)
                {
                    _logWriter.Trace("ImportSigningCertificate SignerCertificate not found. Skipping import");
                    return;
                }

                _logWriter.Trace(
                    "ImportSigningCertificate Importing SignerCertificate into the CurrentUser TrustedPublisher store");

                // Exporting as X509ContentType.Cert keeps only the public DER certificate, so the
                // imported copy carries no private key.
                using (var certificateToImport = new X509Certificate2(signerCertificate.Export(X509ContentType.Cert)))
                {
                    // The using block disposes the injected store once the import finishes, so the
                    // helper takes ownership of the store it was given.
                    using (_certificateStoreWrapper)
                    {
                        _certificateStoreWrapper.Open(OpenFlags.ReadWrite);
                        _certificateStoreWrapper.Add(certificateToImport);
                        _certificateStoreWrapper.Close();
                    }
                    _logWriter.Trace("ImportSigningCertificate - SignerCertificate imported successfully");
                }
            }
            finally
            {
                // Runs on every exit path, including the early return, and releases the
                // certificate read from the file.
                signerCertificate?.Dispose();
            }
        }
    }
}
