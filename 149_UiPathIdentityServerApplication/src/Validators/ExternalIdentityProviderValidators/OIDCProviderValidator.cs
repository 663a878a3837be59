/*
 * Validates an OIDC provider entry: after the common checks, both the client id and the authority
 * must be non-empty.
 */
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using System;

namespace UiPath.IdentityServer.Application.Validators.ExternalIdentityProviderValidators
{
    public class OIDCProviderValidator : ExternalIdentityProviderValidator
    {
        public override void ValidateProvider(ExternalIdentityProvider provider)
        {
            ValidateCommonProperties(provider);

            // Checked before the authority, so when both are missing only the client id error is
            // raised.
            if (string.IsNullOrEmpty(provider.ClientId))
            {
                throw new ArgumentException($"The ClientId: {provider.ClientId} is invalid for OIDC provider: {provider.Id}.");
            }
            
            if (string.IsNullOrEmpty(provider.Authority))
            {
                throw new ArgumentException($"The Authority: {provider.Authority} is invalid for OIDC provider: {provider.Id}.");
            }
        }
    }
}
