/*
 * Loads an X509 certificate described by an X509CertificateLocation, either from a file or from a
 * certificate store. File paths beginning with "~/" resolve against the application base
 * directory, and any other path resolves to its full path. A null location, or a store search with
 * no match, yields null.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services
{
    public class CertificateService : ICertificateService
    {
        private readonly AppSettings _settings;

        public CertificateService(IOptions<AppSettings> settings)
        {
            _settings = settings.Value;
        }

        public X509Certificate2 GetCertificate(X509CertificateLocation certLocation)
        {
            if (certLocation == null)
            {
                return null;
            }

            // A non-blank Filename takes precedence over any store settings. The file is loaded
            // into the machine key set using FilePassword.
            if (!string.IsNullOrWhiteSpace(certLocation.Filename))
            {
                return new X509Certificate2(
                    MapPath(certLocation.Filename),
                    certLocation.FilePassword,
                    X509KeyStorageFlags.MachineKeySet);
            }

            // The store route requires StoreName and StoreLocation to be set, because .Value
            // throws InvalidOperationException on a null nullable.
            using (var x509Store = new X509Store(certLocation.StoreName.Value, certLocation.StoreLocation.Value))
            {
                x509Store.Open(OpenFlags.ReadOnly);
                // The validOnly argument comes from Saml2ValidCertificateOnly; when it is true,
                // only certificates that pass chain validation are returned.
                var certCollection = x509Store.Certificates.Find(
                    X509FindType.FindByThumbprint,
                    certLocation.ThumbPrint,
                    _settings.Saml2ValidCertificateOnly);

                // When several certificates share the thumbprint, the first one is returned.
                return certCollection.Count == 0 ? null : certCollection[0];
            }
        }

        // returns absolute path of the file specified by 'virtualPath' by:
        // if the specified path starts with '~/' then the path is mapped to the application base directory
        // otherwise the full path of the specified path is returned
        private static string MapPath(string virtualPath)
        {
            if (virtualPath == null)
            {
                throw new System.ArgumentNullException(nameof(virtualPath));
            }

            if (!IsWebRootRelative(virtualPath))
            {
                return Path.GetFullPath(virtualPath);
            }

            // For example, "~/certs/sign.pfx" becomes "certs/sign.pfx", then "certs\sign.pfx",
            // which is combined with the base directory.
            virtualPath = virtualPath.Substring(virtualPath.IndexOfAny(new[] { '/', '\\' }) + 1);
            virtualPath = virtualPath.Replace('/', '\\');
            return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, virtualPath);
        }

        private static bool IsWebRootRelative(string virtualPath)
        {
            if (virtualPath == null)
            {
                throw new System.ArgumentNullException(nameof(virtualPath));
            }

            // An empty path is never treated as web-root relative.
            if (virtualPath.Length == 0)
            {
                return false;
            }

            // The match is ordinal and needs a forward slash, so "~\certs" is not treated as
            // relative and is passed to Path.GetFullPath instead.
            if (virtualPath.StartsWith("~/", System.StringComparison.Ordinal))
            {
                return true;
            }

            return false;
        }
    }
}
