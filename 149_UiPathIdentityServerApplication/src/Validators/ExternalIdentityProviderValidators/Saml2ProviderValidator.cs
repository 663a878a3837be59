/*
 * Validates a SAML2 provider by parsing its JSON Settings. It requires entity ids for both sides,
 * a single sign-on URL, and a signing certificate given by thumbprint or by file name.
 */
using Newtonsoft.Json;
using System;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Validators.ExternalIdentityProviderValidators
{
    public class Saml2ProviderValidator : ExternalIdentityProviderValidator
    {
        public override void ValidateProvider(ExternalIdentityProvider provider)
        {
            ValidateCommonProperties(provider);
            
            // When deserialization yields null, the null-conditional reads below make every field
            // look empty and the check fails. Malformed JSON throws from the parser instead of the
            // ArgumentException below.
            var providerSettings = JsonConvert.DeserializeObject<Saml2ProviderSettings>(provider.Settings);
            // The certificate part passes if either ThumbPrint or Filename is set. For example, a
            // thumbprint with no file name is accepted.
            if (string.IsNullOrEmpty(providerSettings?.ServiceProviderEntityId) ||
                string.IsNullOrEmpty(providerSettings?.IdentityProviderEntityId) ||
                string.IsNullOrEmpty(providerSettings?.SingleSignOnServiceUrl) ||
                (string.IsNullOrEmpty(providerSettings?.SigningCertificateLocation
                     ?.ThumbPrint) && string.IsNullOrEmpty(providerSettings?.SigningCertificateLocation
                     ?.Filename)))
            {
                throw new ArgumentException($"The settings: {provider.Settings} are invalid for SAML2 provider: {provider.Id}.");
            }
        }
    }
}
