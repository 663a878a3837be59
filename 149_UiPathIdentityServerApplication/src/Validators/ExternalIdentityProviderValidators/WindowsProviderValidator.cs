/*
 * Windows providers need only the common checks: not null, with a display name and authentication
 * scheme set.
 */
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Validators.ExternalIdentityProviderValidators
{
    public class WindowsProviderValidator : ExternalIdentityProviderValidator
    {
        public override void ValidateProvider(ExternalIdentityProvider provider)
        {
            ValidateCommonProperties(provider);
        }
    }
}
