/*
 * Groups the certificate lookups for the identity provider. It derives a key id from a certificate
 * through X509SecurityKey, loads certificates by thumbprint from the personal store at the
 * configured location, or builds one from a base64 string.
 */
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using UiPath.Orchestrator.Core.Exceptions;

namespace UiPath.Orchestrator.Security.IdentityProvider
{
    public static class CertificateHelper
    {
        public static string GetKidFromCertificate(X509Certificate2 certificate)
        {
            return new X509SecurityKey(certificate).KeyId;
        }

        /// <summary>
        /// Thumbprints are compared case-insensitively. Thumbprints that match nothing are ignored,
        /// so the result may be empty.
        /// </summary>
        public static IEnumerable<X509Certificate2> GetCertificates(IdentityProviderSettings settings, IEnumerable<string> thumbprints)
        {
            using (var store = new X509Store(StoreName.My, settings.StoreLocation))
            {
                store.Open(OpenFlags.ReadOnly);

                // ToArray runs the query while the store is still open. A lazy sequence would be
                // enumerated only after the using block had closed the store.
                return store.Certificates.OfType<X509Certificate2>()
                                         .Where(certificate2 => thumbprints.Contains(certificate2.Thumbprint, StringComparer.InvariantCultureIgnoreCase))
                                         .ToArray();
            }
        }

        public static X509Certificate2 GetCertificateFromString(string certificateInBase64)
        {
            // Null or empty input throws TokenIssuerException with a localized message instead of
            // failing inside Convert.
            if (string.IsNullOrEmpty(certificateInBase64))
            {
                throw new TokenIssuerException(LocalizableMessage.Create("Identity_CertificatesNotFoundException").ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return new X509Certificate2(Convert.FromBase64String(certificateInBase64));
        }
    }
}
