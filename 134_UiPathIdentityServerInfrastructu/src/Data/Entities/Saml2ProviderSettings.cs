/*
 * SAML2 settings for an external provider: entity ids, sign-on URL, return URL, user mapping,
 * binding type and two certificate locations.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Sustainsys.Saml2.WebSso;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
public class Saml2ProviderSettings
    {
        public string ServiceProviderEntityId { get; set; }
        public string IdentityProviderEntityId { get; set; }
        public string SingleSignOnServiceUrl { get; set; }
        public bool AllowUnsolicitedAuthnResponse { get; set; }
        public string ReturnUrl { get; set; }
        /// <summary>
        /// This enum has no converter, so Json.NET writes it as its number, while the binding type
        /// below is written by name.
        /// </summary>
        public ExternalUserMappingStrategy ExternalAuthUserMappingStrategy { get; set; }
        public string ExternalAuthUserIdentifierClaim { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public Saml2BindingType Saml2BindingType { get; set; }
        public X509CertificateLocation SigningCertificateLocation { get; set; }
        public X509CertificateLocation ServiceCertificateLocation { get; set; }

    }
}
