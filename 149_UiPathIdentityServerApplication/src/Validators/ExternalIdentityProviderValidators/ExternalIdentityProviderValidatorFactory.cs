/*
 * Picks a validator by exact, case-sensitive scheme name, and builds a new one on each call.
 */
namespace UiPath.IdentityServer.Application.Validators.ExternalIdentityProviderValidators
{
    public static class ExternalIdentityProviderValidatorFactory
    {
        public static ExternalIdentityProviderValidator CreateProviderValidator(string authenticationScheme)
        {
            ExternalIdentityProviderValidator providerValidator;

            switch (authenticationScheme)
            {
                case "Saml2":
                    providerValidator = new Saml2ProviderValidator();
                    break;
                case "oidc":
                    providerValidator = new OIDCProviderValidator();
                    break;
                case "Windows.Scheme":
                    providerValidator = new WindowsProviderValidator();
                    break;
                // Any other scheme, including null or a different casing such as "OIDC", gives
                // null. Callers must check the result before calling ValidateProvider.
                default:
                    providerValidator = default;
                    break;
            }

            return providerValidator;
        }
    }
}
