/*
 * Shared string constants: endpoint paths, a header name, an environment name and authorization
 * policy names.
 */
namespace UiPath.IdentityServer.Web.Application
{
    public static class WebConstants
    {
        public const string Id_Token = "id_token";
        /// <summary>
        /// TenantCookieAuthenticationEvents matches request paths against this prefix, so changing
        /// it changes which requests get the cookie checks.
        /// </summary>
        public const string IdentityServerAuthenticationEndpoint = "/connect/authorize";
        public const string CaptureAccountUserdetailsEndpoint = "/portal_/captureaccountuserdetails";
        public const string AzureKeyVaultEncryptionKeyProvider = "AzureKeyVault";

        public static class Headers
        {
            public const string LocalizationHeader = "X-UIPATH-Localization";
        }

        public static class Environments
        {
            public const string IntegrationTests = "IntegrationTests";
        }

        /// <summary>
        /// Policies are looked up by these strings, so each value must match the name used when the
        /// policy is registered.
        /// </summary>
        public static class SecurityPolicies
        {
            public const string PartitionValidation = "PartitionValidation";
            public const string TenantAuthorizationFullAccess = "TenantAuthorizationFullAccess";
            public const string PartitionManagement = "PartitionManagement";
            public const string IsHostAdminAuthenticated = "IsHostAdminAuthenticated";
            /// <summary>
            /// Lookups use the value HostAdminOrClientManagement, not the longer constant name.
            /// </summary>
            public const string IsHostAdminAuthenticatedOrClientManagement = "HostAdminOrClientManagement";

            public const string PartitionAdministrator = "PartitionAdministrator";

            public const string DirectoryAccess = "DirectoryAccess";
        }
    }
}
