/*
 * Picks an external user mapping service from a login provider name, building the mapper from the
 * dependencies injected at construction. Three provider names share a mapper built on the email
 * mapping service, the Windows scheme name gets one built on the user manager, and Saml2 gets one
 * given all five injected dependencies. Any other name throws, so a caller never receives a null
 * mapper.
 */
using System;
using Microsoft.Extensions.Logging;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.Resources.Server;
using UiPath.IdentityServer.Web.Application.Services.Interfaces;

namespace UiPath.IdentityServer.Web.Application.Services.UserMapping {
    public class UserMappingFactory : IUserMappingFactory {
        private readonly MultiTenantUserManager _userManager;
        private readonly IExternalUserMappingServiceByEmail _userMapByEmailService;
        private readonly IExternalUserMappingServiceByUsername _userMapByUsernameService;
        private readonly IExternalIdentityProviderService _externalIdentityProviderService;
        private readonly ILogger<UserMappingFactory> _logger;

        public UserMappingFactory(
            MultiTenantUserManager userManager,
            IExternalUserMappingServiceByEmail userMapByEmailService,
            IExternalUserMappingServiceByUsername userMapByUsernameService,
            IExternalIdentityProviderService externalIdentityProviderService,
            ILogger<UserMappingFactory> logger) {

            _userManager = userManager;
            _userMapByEmailService = userMapByEmailService;
            _userMapByUsernameService = userMapByUsernameService;
            _externalIdentityProviderService = externalIdentityProviderService;
            _logger = logger;
        }

        public IExternalUserMappingService GetExternalUserMappingService(string loginProvider) {

            // Matching is exact and case-sensitive, so "Google" or "azuread" fall through to the
            // default branch, and a null name does too.
            switch (loginProvider) {
                case "AzureAD":
                case "oidc":
                case "google":
                    // Nothing is cached: each call returns a new mapper instance that shares the
                    // injected services.
                    return new OAuthUserMapper(_userMapByEmailService, _logger);
                case "Windows.Scheme":
                    return new DirectoryUserMapper(_userManager, _logger);
                case "Saml2":
                    return new SamlUserMapper(_externalIdentityProviderService, _userMapByEmailService, _userMapByUsernameService, _userManager, _logger);
                default:
                    // The exception message is built from a resource format string with the
                    // rejected provider name inserted.
                    throw new ArgumentException(string.Format(Resource.InvalidLoginProvider, loginProvider));
            }
        }
    }
}
