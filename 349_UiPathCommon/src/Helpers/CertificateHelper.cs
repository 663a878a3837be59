using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Web.Administration;
using UiPath.Common.Resources;

namespace UiPath.Common.Helpers
{
    /// <summary>
    /// Finds certificates in a store or behind a website's HTTPS binding, and checks one of them.
    /// </summary>
    public class CertificateHelper
    {
        private const string HttpsProtocol = "https";

        private readonly X509Certificate2 _certificate;

        public CertificateHelper(X509Certificate2 certificate)
        {
            _certificate = certificate;
        }

        public bool HasPrivateKey => _certificate.HasPrivateKey;

        /// <summary>
        /// A thumbprint match wins; else the one certificate whose simple name is the given subject
        /// (ignoring case). Not found, several with that subject, or a store that can't be opened
        /// give null and the reason in <paramref name="errorMessage"/>.
        /// </summary>
        public static X509Certificate2 GetBySubjectOrThumbprint(string subjectOrThumbprint, StoreLocation storeLocation, StoreName storeName, out LocalizedString errorMessage)
        {
            errorMessage = Strings.GetCertificateNotFound(subjectOrThumbprint);
            var store = new X509Store(storeName, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                var byThumbprint = store.Certificates.Find(X509FindType.FindByThumbprint, subjectOrThumbprint.Replace(" ", string.Empty), false);
                if (byThumbprint.Count > 0)
                {
                    errorMessage = LocalizedString.EmptyString;
                    return byThumbprint[0];
                }

                var bySubject = store.Certificates.OfType<X509Certificate2>()
                    .Where(c => string.Equals(c.GetNameInfo(X509NameType.SimpleName, false), subjectOrThumbprint, StringComparison.OrdinalIgnoreCase))
                    .ToList();
                if (bySubject.Count > 1)
                {
                    errorMessage = Strings.GetMultipleCertificatesSameSubject(subjectOrThumbprint);
                }
                else if (bySubject.Count == 1)
                {
                    errorMessage = LocalizedString.EmptyString;
                    return bySubject[0];
                }
            }
            catch (CryptographicException)
            {
            }
            finally
            {
                store.Close();
            }

            return null;
        }

        /// <summary>
        /// The certificate of the site's first HTTPS binding that has one, from the local machine's
        /// My store; null when the site, the binding or the certificate is missing.
        /// </summary>
        public static X509Certificate2 GetByWebsiteName(string websiteName)
        {
            using (var serverManager = new ServerManager())
            {
                var binding = serverManager.Sites[websiteName]?.Bindings
                    .FirstOrDefault(b => string.Equals(b.Protocol, HttpsProtocol, StringComparison.OrdinalIgnoreCase) && b.CertificateHash != null);
                if (binding == null)
                {
                    return null;
                }

                var thumbprint = BitConverter.ToString(binding.CertificateHash).Replace("-", string.Empty);
                return GetBySubjectOrThumbprint(thumbprint, StoreLocation.LocalMachine, StoreName.My, out _);
            }
        }

        /// <summary>
        /// Builds the certificate's chain. <paramref name="details"/> gets one line per problem
        /// found; a revocation list that can't be reached is told there too, but doesn't make the
        /// certificate untrusted.
        /// </summary>
        public bool IsTrustedFullDetails(ref string details)
        {
            var problems = new List<string>();
            bool trusted = true;
            using (var chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                chain.Build(_certificate);

                foreach (var status in chain.ChainStatus.Where(s => s.Status != X509ChainStatusFlags.NoError))
                {
                    switch (status.Status)
                    {
                        case X509ChainStatusFlags.RevocationStatusUnknown:
                        case X509ChainStatusFlags.OfflineRevocation:
                            problems.Add(Strings.CertificateCheckedNoCRL.InvariantValue);
                            continue;
                        case X509ChainStatusFlags.NotTimeValid:
                            problems.Add(Strings.GetCertificateExpired(_certificate.Subject).InvariantValue);
                            break;
                        case X509ChainStatusFlags.Revoked:
                            problems.Add(Strings.GetCertificateIsRevoked(_certificate.Subject, _certificate.Thumbprint).InvariantValue);
                            break;
                        default:
                            problems.Add(status.StatusInformation?.Trim());
                            break;
                    }

                    trusted = false;
                }
            }

            details = string.Join(Environment.NewLine, problems.Distinct());
            return trusted;
        }
    }
}
