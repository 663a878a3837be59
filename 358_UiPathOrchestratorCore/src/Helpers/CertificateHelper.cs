/*
 * Looks up a certificate by thumbprint in the personal ("My") store of the given location, opening
 * it read-only and closing it in finally even when the search throws.
 */
namespace UiPath.Orchestrator.Core.Helpers
{
    using System.Security.Cryptography.X509Certificates;

    public static class CertificateHelper
    {
        public static X509Certificate2 FindCertificateByThumbprint(string findValue, StoreLocation storeLocation)
        {
            var store = new X509Store(StoreName.My, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                // Passing false for validOnly means expired or untrusted certificates are returned
                // too.
                X509Certificate2Collection certificates = store.Certificates.Find(
                    X509FindType.FindByThumbprint,
                    findValue,
                    false);

                // No match returns null; with several matches the first in store order wins.
                if (certificates.Count == 0)
                {
                    return default;
                }

                return certificates[0];
            }
            finally
            {
                store.Close();
            }
        }
    }
}
