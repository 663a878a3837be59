/*
 * Holds the fixed identity setup for the server: two app identifiers, the OIDC identity and API
 * resources handed to IdentityServer4, and two parallel tables of well-known clients.
 * GetIdentityResources and GetApiResources build new arrays and objects on each call, so changing
 * what one caller gets has no effect on another. WellKnownClientIds and WellKnownClientNames pair
 * a fixed Guid with a readable name by member name for most clients. A few members appear in only
 * one of the two tables. The class holds only static values, which are set once when the type
 * loads.
 */
namespace UiPath.IdentityServer.Common
{
    using System;
    using System.Collections.Generic;
    using global::IdentityServer4;
    using Microsoft.AspNetCore.Identity;
    using global::IdentityServer4.Models;

    /// <summary>
    /// Static only: every member is a constant, a static readonly value or a method that builds new
    /// objects, so nothing needs setting up before use.
    /// </summary>
    public static class IdentityServerResources
    {
        /// <summary>
        /// Reverse-domain style identifier; as a const its text is copied into callers when they
        /// compile, so changing it means rebuilding those callers.
        /// </summary>
        public const string UiPathMobileAppName = "com.uipath.orchestrator.mobile";

        /// <summary>
        /// Same reverse-domain form as the mobile identifier above; neither of these two constants
        /// has a Guid partner in WellKnownClientIds.
        /// </summary>
        public const string UiPathRobotName = "com.uipath.robot.oidc";

        #region [- OIDC Identity Resources -]

        /// <summary>
        /// Be a good netizen: if you consume the (e.g. "Email", "Profile", "OpenId basic scopes"),
        /// make sure you provide them. This is needed for the tokens to carry the information needed
        /// when requested (e.g. in your plugin/client you call "identity_resource", but in the IDSRV constructor
        /// you don't provide any IdentityResource with that name or it's mis-configured)
        /// </summary>
        public static IEnumerable<IdentityResource> GetIdentityResources()
        {
            // The first three entries are IdentityServer4's standard resources for the openid,
            // profile and email scopes. The fourth adds a tenant scope that carries the prt_id
            // claim. Required = true means a consent screen can't let the user untick it, so a
            // client granted this scope always gets it.
            var resources = new IdentityResource[]
            {
                new IdentityResources.OpenId(),
                new IdentityResources.Profile(),
                new IdentityResources.Email(),
                new IdentityResource {
                    Name = "tenant",
                    DisplayName = "tenant",
                    Required = true,
                    UserClaims = new List<string> {"prt_id"}
                }
            };
            // A new array is built on every call, so two calls return separate objects that can
            // each be changed alone.
            return resources;
        }

        #endregion

        #region [- OIDC Identity API -]

        /// <summary>
        /// Use this to register the APIs that your services want to provide data
        /// </summary>
        public static IEnumerable<ApiResource> GetApiResources()
        {
            // Twenty-two API resources, each with the same text as name and display name. The name
            // is what IdentityServer4 uses to identify the API, so renaming an entry changes the
            // value clients and APIs see. Only IdentityServerApi lists a user claim, prt_id, to
            // include in tokens issued for it; the rest add no user claims.
            return new ApiResource[]
            {
                new ApiResource("IdentityServerApi", "IdentityServerApi", new List<string>() { "prt_id" }),
                new ApiResource("TenantAuthorizationFullAccess",
                    "TenantAuthorizationFullAccess"),
                new ApiResource("Directory", "Directory"),
                new ApiResource("Robot",
                    "Robot"),
                new ApiResource("OrchestratorApiUserAccess",
                    "OrchestratorApiUserAccess"),
                new ApiResource("OrchestratorApiS2sAccess",
                    "OrchestratorApiS2sAccess"),
                new ApiResource("SettingsProvider",
                    "SettingsProvider"),
                 new ApiResource("PartitionManagement",
                    "PartitionManagement"),
                new ApiResource("IdentityServerClientManagement",
                    "IdentityServerClientManagement"),
                new ApiResource("ManageLicense",
                    "ManageLicense"),
                new ApiResource("EntityService",
                    "EntityService"),
                new ApiResource("DataService",
                    "DataService"),
                new ApiResource("AiFabric", "AiFabric"),
                new ApiResource("Orchestrator", "Orchestrator"),
                new ApiResource("BusinessUserPortalProxyApi",
                                "BusinessUserPortalProxyApi"),
                new ApiResource("OMS", "OMS"),
                new ApiResource("JamJamApi", "JamJamApi"),
                new ApiResource("Insights", "Insights"),
                new ApiResource("Location", "Location"),
                new ApiResource("FirstPartyServiceTest", "FirstPartyServiceTest"),
                new ApiResource("Hypervisor", "Hypervisor"),
                new ApiResource("DatasetUpload", "DatasetUpload")
            };
        }

        #endregion

        /// <summary>
        /// Fixed Guids give each well-known client the same id on every start and in every
        /// deployment. They are static readonly rather than const because a Guid can't be a const.
        /// </summary>
        public static class WellKnownClientIds
        {
            // Crafted IDs
            public static readonly Guid Master = new Guid("43697EAD-DA3C-4B55-BAD4-CE699FCF6781");

            // Services known for client credential flow used in service to service communication by default
            public static readonly Guid OrchestratorS2S = new Guid("1AEE88DE-8488-49DC-A21C-4755D18341DB");

            // To be used after Orchestrator removed S2S access and no longer own User accesses
            public static readonly Guid OrchestratorOpenId = new Guid("866A65CA-FABA-46E4-A2A2-853516F0ED9C");

            // For Orchestrator Specific Legacy Resource Owner Password Credential authentication
            public static readonly Guid OrchestratorRopc = new Guid("4D7F2BF2-9093-4959-9D52-B4A660F1485F");

            /// <summary>
            /// The orchestrator's user sign-in client with PKCE: the orchestrator OpenId client above.
            /// No file gives an id of the orchestrator's API explorer client; this one is fixed here.
            /// </summary>
            public static readonly Guid OrchestratorPKCEOpenId = OrchestratorOpenId;
            /// <summary>
            /// Has its own Guid but no partner in WellKnownClientNames. The alias just above holds
            /// the same value as OrchestratorOpenId, so comparing a client id with both always
            /// matches both or neither.
            /// </summary>
            public static readonly Guid OrchestratorSwagger = new Guid("1F93C11D-1FCD-445F-86B4-DF0FC3A9B6CC");

            /// <summary>
            /// OMS, Facade, Gateway, Audit and Portal each pair with a string of the same member
            /// name in WellKnownClientNames.
            /// </summary>
            public static readonly Guid OMS = new Guid("6623EE91-F701-4847-B341-AF5B6B10B5A8");
            public static readonly Guid Facade = new Guid("781EE6E1-DAD7-4E1D-B571-2705F1E123B2");
            public static readonly Guid Gateway = new Guid("3A3AAE6F-DF1C-4CC1-A0FE-74BBDAC1D781");
            public static readonly Guid Audit = new Guid("7A135E92-BE98-4A89-B78C-E9C1439F3145");
            public static readonly Guid Portal = new Guid("2E072D7B-AE8F-4592-83AB-9737E5AF071E");

            // Tenant Based
            public static readonly Guid PortalOpenId = new Guid("6654E78D-8490-4ABE-9C40-D28267C89F3A");
            // Host Based
            public static readonly Guid PortalLocalOpenId = new Guid("1B44608A-2415-4516-AA2F-63F1CFE7AEFB");
            /// <summary>
            /// Its name string starts with PortalExperimental rather than Portal., unlike the other
            /// two portal sign-in names.
            /// </summary>
            public static readonly Guid PortalExperimentalOpenId = new Guid("9A5129D2-5678-4E3E-97F7-46560F016114");

            public static readonly Guid LicenseAccountant = new Guid("A383F2D8-61C9-4FCA-A24E-91DD08237349");
            public static readonly Guid LicenseResourceManager = new Guid("6EDCFC30-16D6-4E89-8C6D-D1C297F3BACF");
            public static readonly Guid LicenseResourceManagerTestAPI = new Guid("143E9DD0-09DB-43B2-82EC-9F94EF4BAD9D");
            /// <summary>
            /// The license and tenant management clients have no S2S or OpenId suffix; their name
            /// strings match their member names exactly.
            /// </summary>
            public static readonly Guid TenantManagementService = new Guid("BD711D6F-E8D7-4639-814C-33F90BFB0848");

            // Entity
            public static readonly Guid EntityServiceS2S = new Guid("28FAE388-4AB2-465A-9292-227C9A9AAAF0");
            /// <summary>
            /// Where a service has both an S2S and an OpenId client, each gets its own Guid, so the
            /// two can't be confused by id.
            /// </summary>
            public static readonly Guid EntityServiceOpenId = new Guid("DAB206B7-0388-41C9-AB0F-208C102CF8C2");

            public static readonly Guid RobotS2S = new Guid("A1D9F877-8647-4251-BF5A-F3456C0E404F");
            public static readonly Guid RobotOpenId = new Guid("D7EC3941-6CC1-4AA5-A6C8-ECBFACB52959");
            /// <summary>
            /// Holds a separate value from the mobile app identifier at the top of the class;
            /// neither value is derived from the other.
            /// </summary>
            public static readonly Guid MobileOpenId = new Guid("FFF0A063-6A3E-484A-B2A7-3A841E6786B3");

            public static readonly Guid BusinessUserPortalTask = new Guid("25A83950-2575-42FC-BE6D-FB831AF087BE");
            public static readonly Guid BusinessUserPortalProcess = new Guid("C8FE6B1E-CBF5-44D1-9E98-63E93E9D9388");
            public static readonly Guid BusinessUserPortalExtension = new Guid("FC43B362-2B72-4AE4-9D2A-FEA3FAD1109D");
            public static readonly Guid BusinessUserPortalExtensionForProcesses = new Guid("F4AD4E2C-D9E3-41A0-A798-62860FE310FB");
            public static readonly Guid BusinessUserPortalProcessTestClient = new Guid("41E592D9-711C-418A-A8E6-EF52FF2A6D92");

            // Jam Jam
            public static readonly Guid JamJam = new Guid("F53B8FB8-6F5E-4F8C-BF71-74013D08F6CB");

            // AiFabric
            public static readonly Guid AiFabricApp = new Guid("7AE1447D-F3B4-48E9-916A-3D3960B3A46A");

            /// <summary>
            /// AiFabric has two S2S clients with distinct Guids, named AiFabric.S2S and
            /// AiFabricAppMgr.S2S in the table below.
            /// </summary>
            public static readonly Guid AiFabricS2S = new Guid("CC4F6907-0F4B-4A0C-9A3C-76C4321D08F1");
            public static readonly Guid AiFabricAppMgrS2S = new Guid("E70F259F-CAE1-4D5E-8031-A7D261DD78F0");

            // Robotics Ops
            public static readonly Guid RoboticsOpsS2S = new Guid("EDC55CAE-7946-401F-8826-8C0C806F4D42");
            public static readonly Guid RoboticsOpsOpenId = new Guid("C2EEBD6C-8EC1-40EF-AC97-9C1EC220586C");

            // Automation Hub
            public static readonly Guid AutomationHubS2S = new Guid("0F141C0E-A303-469B-B4A7-43680999E853");
            /// <summary>
            /// Written in lower case, unlike its neighbours. Guid parsing ignores case, so this
            /// gives the same value as the upper-case form. Guid.ToString prints every id here in
            /// lower case anyway.
            /// </summary>
            public static readonly Guid AutomationHubApp = new Guid("b90efa5c-4773-40c2-bee3-73982529a529");

            // Insights
            public static readonly Guid Insights = new Guid("3343D3B8-34D1-49A4-9BEC-3CFE398483AB");
            /// <summary>
            /// Insights has three clients with distinct Guids; the implicit one's name string
            /// begins with InsightsImplicit rather than Insights.
            /// </summary>
            public static readonly Guid InsightsOpenId = new Guid("8FCEDF65-BEF9-4947-A0F6-FB31A57DB85D");
            public static readonly Guid InsightsImplicitOpenId = new Guid("AEC3CB0B-CD4B-461F-BA3F-2A5C84DF946A");

            // First Party Service test
            public static readonly Guid FirstPartyServiceTest = new Guid("CA9833C8-153E-44A0-83A1-11B6568F3553");

            // DUs
            public static readonly Guid DUMeteringS2S = new Guid("7531104C-BBF4-4BA6-BD51-28315B58ECDF");

            /// <summary>
            /// A new client added here needs its string added to WellKnownClientNames under the
            /// same member name, as most entries have. Nothing in this class ties the two tables
            /// together.
            /// </summary>
            public static readonly Guid HypervisorS2S = new Guid("7432488A-384F-4A85-A169-9F48450ED089");
        }

        /// <summary>
        /// Const strings are compiled into any assembly that reads them, so changing one means
        /// rebuilding those callers. The static readonly ids above are instead read at run time.
        /// </summary>
        public static class WellKnownClientNames
        {
            public const string Master = "IdentityMasterClient";
            public const string OrchestratorS2S = "Orchestrator.S2S";
            public const string OrchestratorOpenId = "Orchestrator.OpenId";
            public const string OrchestratorRopc = "Orchestrator.Ropc";
            public const string OMS = "OMS";
            public const string Facade = "Facade";
            public const string Gateway = "Gateway";
            public const string Audit = "Audit";
            public const string Portal = "Portal";
            public const string PortalOpenId = "Portal.OpenId";
            public const string PortalLocalOpenId = "Portal.Local.OpenId";
            public const string PortalExperimentalOpenId = "PortalExperimental.OpenId";
            public const string LicenseAccountant = "LicenseAccountant";
            public const string LicenseResourceManager = "LicenseResourceManager";
            public const string LicenseResourceManagerTestAPI = "LicenseResourceManagerTestAPI";
            public const string TenantManagementService = "TenantManagementService";

            public const string EntityServiceS2S = "EntityService.S2S";
            public const string EntityServiceOpenId = "EntityService.OpenId";

            public const string RobotS2S = "Robot.S2S";
            public const string RobotOpenId = "Robot.OpenId";
            /// <summary>
            /// This name starts with Orchestrator rather than Mobile, so it matches neither its
            /// member name nor the mobile app identifier.
            /// </summary>
            public const string MobileOpenId = "Orchestrator.Mobile.OpenId";
            public const string BusinessUserPortalTask = "BusinessUserPortal.Task";
            public const string BusinessUserPortalProcess = "BusinessUserPortal.Process";
            public const string BusinessUserPortalExtension = "BusinessUserPortal.Extension";
            /// <summary>
            /// The text order is Process.Extension, not the Extension-then-Process order of the
            /// member name.
            /// </summary>
            public const string BusinessUserPortalExtensionForProcesses = "BusinessUserPortal.Process.Extension";
            public const string BusinessUserPortalProcessTestClient = "BusinessUserPortal.Process.TestClient";

            // Jam Jam
            public const string JamJam = "JamJam";
            /// <summary>
            /// The only entry here with no Guid in WellKnownClientIds, so this client can't be
            /// found by id through that table.
            /// </summary>
            public const string JamJamExtension = "JamJam.Extension";

            // AiFabric
            public const string AiFabricApp = "AiFabric.App";
            public const string AiFabricS2S = "AiFabric.S2S";
            public const string AiFabricAppMgrS2S = "AiFabricAppMgr.S2S";

            // Robotics Ops
            public const string RoboticsOpsS2S = "RoboticsOps.S2S";
            public const string RoboticsOpsOpenId = "RoboticsOps.OpenId";

            // Automation Hub
            public const string AutomationHubS2S = "AutomationHub.S2S";
            public const string AutomationHubApp = "AutomationHub.App";

            // Insights
            public const string Insights = "Insights";
            public const string InsightsOpenId = "Insights.OpenId";
            public const string InsightsImplicitOpenId = "InsightsImplicit.OpenId";

            // First Party Service test
            public const string FirstPartyServiceTest = "FirstPartyServiceTest";

            /// <summary>
            /// The name is written Du, not DU as in the member name; ordinal string comparisons are
            /// case-sensitive, so a match needs this exact text.
            /// </summary>
            public const string DUMeteringS2S = "Du.Metering.S2S";
            public const string HypervisorS2S = "Hypervisor.S2S";
        }
    }
}
