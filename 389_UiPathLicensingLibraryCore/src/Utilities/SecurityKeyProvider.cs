/*
 * Wraps a certificate given as a string in an X509SecurityKey. It exposes that key as the public
 * key LicenseLibrary uses to verify activation data.
 */
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace UiPath.Licensing.Library.Core.Utilities
{
    internal class SecurityKeyProvider : ISecurityKeyProvider
    {
        private readonly X509SecurityKey _securityKey;

        public SecurityKeyProvider(string certificate)
        {
            // The string's UTF-8 bytes are parsed as a certificate, so malformed text throws here,
            // at construction.
            _securityKey = new X509SecurityKey(new X509Certificate2(Encoding.UTF8.GetBytes(certificate)));
        }

        /// <summary>
        /// Virtual, so a subclass can supply a different key.
        /// </summary>
        public virtual AsymmetricSecurityKey PublicKey => _securityKey;
    }
}
