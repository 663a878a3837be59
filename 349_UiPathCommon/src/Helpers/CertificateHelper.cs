using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Web.Administration;
using UiPath.Common.Resources;

namespace UiPath.Common.Helpers
{
    /// <summary>
    /// Finds a certificate in a store and checks the host names that it covers.
    /// </summary>
    public class CertificateHelper
    {
        private const string SubjectAlternativeNameOid = "2.5.29.17";
        private const string HttpsProtocol = "https";

        private readonly X509Certificate2 _certificate;

        public CertificateHelper(X509Certificate2 certificate)
        {
            _certificate = certificate;
        }

        public bool HasPrivateKey => _certificate.HasPrivateKey;

        /// <summary>
        /// Finds the one certificate whose thumbprint or simple subject name is the given text.
        /// </summary>
        /// <returns>the certificate, or null with the reason in <paramref name="errorMessage"/></returns>
        public static X509Certificate2 GetBySubjectOrThumbprint(string subjectOrThumbprint, StoreLocation storeLocation, StoreName storeName, out LocalizedString errorMessage)
        {
            errorMessage = LocalizedString.EmptyString;
            var store = new X509Store(storeName, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                var certificates = store.Certificates.OfType<X509Certificate2>().ToList();
                var thumbprint = subjectOrThumbprint?.Replace(" ", string.Empty);
                var matches = certificates.Where(c => string.Equals(c.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase)).ToList();
                if (matches.Count == 0)
                {
                    matches = certificates.Where(c => string.Equals(c.GetNameInfo(X509NameType.SimpleName, false), subjectOrThumbprint, StringComparison.OrdinalIgnoreCase)).ToList();
                }

                if (matches.Count == 1)
                {
                    return matches[0];
                }

                errorMessage = matches.Count == 0
                    ? Strings.GetCertificateNotFound(subjectOrThumbprint)
                    : Strings.GetMultipleCertificatesSameSubject(subjectOrThumbprint);
            }
            catch
            {
                errorMessage = Strings.GetCertificateNotFound(subjectOrThumbprint);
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

        /// <summary>
        /// True when the host of the URL is one of the certificate's DNS names, a wildcard name
        /// covering one label of it.
        /// </summary>
        public bool IsUrlDnsNameMatch(string url)
        {
            var host = Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.Host : url;
            return GetDnsNames().Any(name => IsHostMatch(name, host));
        }

        private static bool IsHostMatch(string dnsName, string host)
        {
            if (dnsName.StartsWith("*.", StringComparison.Ordinal))
            {
                var firstDot = host.IndexOf('.');
                return firstDot > 0 && string.Equals(dnsName.Substring(2), host.Substring(firstDot + 1), StringComparison.OrdinalIgnoreCase);
            }

            return string.Equals(dnsName, host, StringComparison.OrdinalIgnoreCase);
        }

        private IEnumerable<string> GetDnsNames()
        {
            var commonName = _certificate.GetNameInfo(X509NameType.DnsName, false);
            if (!string.IsNullOrEmpty(commonName))
            {
                yield return commonName;
            }

            var alternativeNames = _certificate.Extensions[SubjectAlternativeNameOid];
            if (alternativeNames == null)
            {
                yield break;
            }

            // Windows formats the entries as "DNS Name=host", other systems as "DNS:host".
            foreach (var entry in alternativeNames.Format(false).Split(',', '\n'))
            {
                var text = entry.Trim();
                foreach (var prefix in new[] { "DNS Name=", "DNS:" })
                {
                    if (text.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    {
                        yield return text.Substring(prefix.Length).Trim();
                    }
                }
            }
        }
    }
}
