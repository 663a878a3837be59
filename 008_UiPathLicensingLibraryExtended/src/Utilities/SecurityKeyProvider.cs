/*
 * Loads an X.509 certificate from a resource embedded in the assembly and exposes its key as
 * PublicKey. Instance creates one shared object lazily on first use, and the internal constructor
 * also allows separate instances. When the resource is absent the constructor returns early and
 * PublicKey is null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using UiPath.Licensing.Library.Core.Utilities;

namespace UiPath.Licensing.Library.Extended.Utilities
{
    internal class SecurityKeyProvider : ISecurityKeyProvider
    {
        private readonly X509SecurityKey _securityKey;

        private static readonly Lazy<SecurityKeyProvider> Singleton = new Lazy<SecurityKeyProvider>(() => new SecurityKeyProvider());

        public static SecurityKeyProvider Instance => Singleton.Value;

        internal SecurityKeyProvider()
        {
            Stream stream = null;
            try
            {
                stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("UiPath.Licensing.Library.Extended.Resources.license-signing.cer");
                // The signing certificate is not in the sources: with no key, every signature check fails.
                if (stream == null)
                {
                    return;
                }

                using (var reader = new StreamReader(stream))
                {
                    var pem = reader.ReadToEnd();

                    // The resource text is turned back into UTF-8 bytes for X509Certificate2, so
                    // it is expected to be a text-encoded certificate.
                    var cert = new X509Certificate2(Encoding.UTF8.GetBytes(pem));
                    _securityKey = new X509SecurityKey(cert);
                }
            }
            finally
            {
                // Runs on the early return too; disposing the stream after the reader has already
                // closed it does nothing more.
                stream?.Dispose();
            }
        }

        /// <summary>
        /// Virtual so a subclass can supply another key instead of the embedded certificate's.
        /// </summary>
        public virtual AsymmetricSecurityKey PublicKey => _securityKey;
    }
}
