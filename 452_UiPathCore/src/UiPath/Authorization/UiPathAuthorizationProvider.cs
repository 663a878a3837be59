/*
 * Registers the permission tree by reflection. Each public property name on PermissionsList
 * becomes a top-level permission. Each property name on PermissionTypes becomes a child permission
 * of every one of them. It also holds the names of the login providers and the tenant claim type.
 */
using System.Linq;
using Abp.Authorization;
using Abp.Localization;
using UiPath.Core.Services.Authorization;

namespace UiPath.Authorization
{
    public class UiPathAuthorizationProvider : AuthorizationProvider
    {
        public override void SetPermissions(IPermissionDefinitionContext context)
        {
            // Only the property names are used. Adding a property to either class adds permissions
            // without any other change.
            var permissionNames = typeof (PermissionsList).GetProperties().Select(p => p.Name).ToList();
            var permissionActions = typeof (PermissionTypes).GetProperties().Select(p => p.Name).ToList();

            // Create each permission with a child permission for every action
            foreach (var permissionName in permissionNames)
            {
                // An existing permission is reused, so a name that another provider already
                // defined is not created a second time.
                var permission = context.GetPermissionOrNull(permissionName)
                                 ?? context.CreatePermission(permissionName, L(permissionName));
                foreach (var permissionAction in permissionActions)
                {
                    // Child names join parent and action with a dot. A parent "X" with an action
                    // "View" gives "X.View", and that same string is the localization key.
                    permission.CreateChildPermission(string.Format("{0}.{1}", permissionName, permissionAction),
                                                     L(string.Format("{0}.{1}", permissionName, permissionAction)));
                }
            }
        }

        /// <summary>
        /// Every display name is looked up in the application's localization source, under the
        /// permission name itself.
        /// </summary>
        private static ILocalizableString L(string name)
        {
            return new LocalizableString(name, UiPathConsts.LocalizationSourceName);
        }

        /* AUTH PROVIDERS */
        public static string GoogleProvider = "Google";
        /// <summary>
        /// Provider name strings for the external login sources.
        /// </summary>
        public static string WindowsProvider = "Windows";
        public static string RobotProvider = "Robot";

        /* Constants used for author claims */
        public static string TenantIdentifier = "http://www.aspnetboilerplate.com/identity/claims/tenantId";
    }
}
