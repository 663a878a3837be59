/*
 * Holds the scope name strings as constants. Most values come from nameof, so each equals its
 * member name. The rest are literals that differ from their names.
 */
namespace UiPath.IdentityServer.Common
{
    public static class UiScopes
    {
        /// <summary>
        /// Renaming a nameof-based member also changes the scope string it yields.
        /// </summary>
        public const string Robot = nameof(Robot);
        public const string TenantAuthorizationFullAccess = nameof(TenantAuthorizationFullAccess);
        public const string SettingsProvider = nameof(SettingsProvider);
        public const string PartitionManagement = nameof(PartitionManagement);
        /// <summary>
        /// The literal "Directory" differs from the member name, so renaming this member keeps the
        /// value.
        /// </summary>
        public const string DirectoryAccess = "Directory";
        public const string IdentityServerClientManagement = nameof(IdentityServerClientManagement);
        public const string OrchestratorApiUserAccess = nameof(OrchestratorApiUserAccess);
        public const string OrchestratorApiS2sAccess = nameof(OrchestratorApiS2sAccess);
        public const string LocationService = "Location";
        public const string ManageLicense = nameof(ManageLicense);
        public const string DatasetUpload = nameof(DatasetUpload);
        /// <summary>
        /// The value is the short literal "OMS", not the member name.
        /// </summary>
        public const string OrganizationManagementService = "OMS";
        public const string AiFabric = nameof(AiFabric);
        public const string BusinessUserPortalProxyApi = nameof(BusinessUserPortalProxyApi);
        public const string EntityService = nameof(EntityService);
        public const string DataService = nameof(DataService);
        public const string JamJamApi = nameof(JamJamApi);
        /// <summary>
        /// The value is "Orchestrator", distinct from the member name.
        /// </summary>
        public const string RobotOrchestrator = "Orchestrator";
        public const string Insights = nameof(Insights);
        public const string FirstPartyServiceTest = nameof(FirstPartyServiceTest);
        public const string Hypervisor = nameof(Hypervisor);
    }
}
