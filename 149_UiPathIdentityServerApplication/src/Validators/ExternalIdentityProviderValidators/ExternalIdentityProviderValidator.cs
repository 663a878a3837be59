/*
 * Base class for the checks run on an external identity provider for each scheme. Subclasses
 * implement ValidateProvider and call ValidateCommonProperties first. That call rejects a null
 * provider, or an empty display name or authentication scheme, with an exception.
 */
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using System;

namespace UiPath.IdentityServer.Application.Validators.ExternalIdentityProviderValidators
{
    public abstract class ExternalIdentityProviderValidator
    {
        public abstract void ValidateProvider(ExternalIdentityProvider provider);

        /// <summary>
        /// Null and empty strings fail, but a value made only of whitespace passes, because
        /// IsNullOrEmpty is used.
        /// </summary>
        protected void ValidateCommonProperties(ExternalIdentityProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }

            if (string.IsNullOrEmpty(provider.DisplayName))
            {
                throw new ArgumentException($"The DisplayName: {provider.DisplayName} is invalid for SAML2 provider: {provider.Id}.");
            }

            if (string.IsNullOrEmpty(provider.AuthenticationScheme))
            {
                throw new ArgumentException($"The AuthenticationScheme: {provider.AuthenticationScheme} is invalid for SAML2 provider: {provider.Id}.");
            }
        }
    }
}
