/*
 * Central names for OAuth scopes, grouped into arrays used for different token requests. Two are
 * const, so they can be used in attributes and switch cases; the rest are static readonly fields.
 */
namespace UiPath.TestManagementHub.Common;

public static class OAuthScopes
{
    public const string TestManagerProvisioning = "TestManagerProvisioning";
    public const string TestManagerPartitionMove = "TM.PartitionMove";

    public static readonly string TenantAuthorizationFullAccessScope = "TenantAuthorizationFullAccess";
    public static readonly string OmsScope = "OMS";
    public static readonly string MoveServiceScope = "MoveService";

    /// <summary>
    /// Static initializers run in textual order, so the readonly fields this array uses must stay
    /// declared above it; otherwise the array would hold null.
    /// </summary>
    public static string[] BaseScopes { get; } = new[]
    {
        "OrchestratorApiS2sAccess",
        TenantAuthorizationFullAccessScope, 
        "OR.Execution",
        "OR.Folders",
        "OR.Jobs",
        "OR.Monitoring",
        "OR.TestSetExecutions",
        "OR.TestSets"
    };
    public static string[] MultitenancyScopes { get; } = new[]
    {
        "OR.Users",
        "OR.Settings"
    }; 
    public static string[] IdentityServerApiScopes { get; } = new[] {"IdentityServerApi", OmsScope};
    public static string[] IdentityResourcesScopes { get; } = new[] {"email", "profile", "openid", "offline_access"};
    public static string[] ManagementScopes { get; } = new[] {"ManageLicense"};
    public static string[] LlmGatewayScopes { get; } = new[] { "LLMGateway" };
}
