/*
 * Extends the framework's authorization helper with login, scope and tenant-aware feature checks.
 * When authorization is enabled, the attribute check first requires a logged-in user. It then
 * checks each authorize attribute's permissions and, for UiPath API attributes, matches the
 * session's tenant against the required scope. Permission checks run before feature checks, and
 * feature checks are skipped for sessions without a tenant. ShouldAuthorizeRequestKey names the
 * HttpContext item the two UI filters share.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Abp;
using Abp.Authorization;
using Abp.AutoMapper;
using Abp.Collections.Extensions;
using Abp.Configuration.Startup;
using Abp.Localization;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Web.Common.Authorization;

namespace UiPath.Orchestrator.Web.Authorization
{
    public class UiAuthorizationHelper : AuthorizationHelper
    {
        /// <summary>
        /// The value stored under this key is a bool, and the authentication filter only ever
        /// writes false.
        /// </summary>
        public const string ShouldAuthorizeRequestKey = "shouldAuthorize";
        private readonly IAuthorizationConfiguration _authConfiguration;
        public UiAuthorizationHelper(IUiFeatureChecker featureChecker, IAuthorizationConfiguration authConfiguration)
            : base(featureChecker, authConfiguration)
        {
            _authConfiguration = authConfiguration;
        }

        public override async Task AuthorizeAsync(IEnumerable<IAbpAuthorizeAttribute> authorizeAttributes)
        {
            if (!_authConfiguration.IsEnabled)
            {
                return;
            }

            // Checked before the loop, so once authorization is enabled even an empty attribute
            // list requires a logged-in user.
            if (!AbpSession.UserId.HasValue)
            {
                throw new AbpAuthorizationException(LocalizationManager.GetString(AbpConsts.LocalizationSourceName, "CurrentUserDidNotLoginToTheApplication"));
            }

            foreach (var authorizeAttribute in authorizeAttributes)
            {
                await PermissionChecker.AuthorizeAsync(authorizeAttribute.RequireAllPermissions, authorizeAttribute.Permissions);

                if (authorizeAttribute is UiPathApiAuthorizeAttribute uipathApiAuthorizeAttribute)
                {
                    // Scopes are compared as exact values. Both flags together allow any session,
                    // while OrganizationAdministrator alone, as on UserProvisionController,
                    // rejects a session that has a tenant id. Any other value adds no scope check.
                    switch (uipathApiAuthorizeAttribute.Scopes)
                    {
                        case AllowedScopes.TenantAdministrator | AllowedScopes.OrganizationAdministrator:
                            break;
                        case AllowedScopes.OrganizationAdministrator:
                            if (AbpSession.TenantId != null)
                            {
                                throw new AbpAuthorizationException();
                            }
                            break;
                        case AllowedScopes.TenantAdministrator:
                            if (AbpSession.TenantId == null)
                            {
                                throw new AbpAuthorizationException();
                            }
                            break;
                    }
                }
            }
        }

        public override async Task AuthorizeAsync(MethodInfo methodInfo, System.Type type)
        {
            // Permissions come first, so a permission failure throws before any feature check
            // runs.
            await CheckPermissionsAsync(methodInfo, type);
            await CheckFeaturesAsync(methodInfo, type);
        }

        protected override async Task CheckFeaturesAsync(MethodInfo methodInfo, System.Type type)
        {
            // A session without a tenant id skips feature checks entirely.
            if (!AbpSession.TenantId.HasValue)
            {
                return;
            }

            await base.CheckFeaturesAsync(methodInfo, type);
        }

        /// <summary>
        /// The same for the checks of the framework's interceptor (the calls to a controller that
        /// requires a feature); as for permissions, a method that is not public is no call to check
        /// (a controller's Dispose(bool), as the request releases it after the answer went out).
        /// </summary>
        protected override void CheckFeatures(MethodInfo methodInfo, System.Type type)
        {
            if (AbpSession.TenantId.HasValue && methodInfo.IsPublic)
            {
                base.CheckFeatures(methodInfo, type);
            }
        }
    }
}
