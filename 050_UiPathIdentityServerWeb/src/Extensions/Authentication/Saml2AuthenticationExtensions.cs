// Stand-in: SAML2 sign-in. The SAML2 library that this scheme is built on is served by no
// registry here, and an outside SAML2 identity provider is a sign-in service: the provider is
// refused when the schemes are loaded, and the program stores that refusal with the other
// provider load errors (see the README).
using System;
using Microsoft.AspNetCore.Authentication;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Web.Extensions.Authentication
{
    public static class Saml2AuthenticationExtensions
    {
        public static AuthenticationBuilder AddSaml2(this AuthenticationBuilder builder, IServiceProvider serviceProvider, ExternalIdentityProvider provider)
        {
            throw new NotSupportedException($"SAML2 sign-in ({provider.DisplayName}) is not available: the SAML2 library is not installed.");
        }
    }
}
