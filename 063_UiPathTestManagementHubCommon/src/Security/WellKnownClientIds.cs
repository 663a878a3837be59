using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.TestManagementHub.Common.Security;

/// <summary>
/// Collection of clients understood by this operator.
/// These client IDs are usually blocked from accessing any of our
/// API endpoints - unless they request an OAuth scope that has been
/// explicitly configured for access management for that endpoint.
/// </summary>
public static class WellKnownClientIds
{
    public static readonly Guid RobotOpenId = new("00000000-0000-0000-0000-000000000000");

    public const string SapSolmanOpenId = "SapSolman.OpenId";

    public const string SapSolmanLegacyOpenId = "tmhapiclient";

    public const string IntegrationTestClientId = "INTEGRATION_TEST_CLIENT_ID";

    /// <summary>
    /// The match ignores case, and a null clientId never matches.
    /// </summary>
    public static bool BypassScopeValidationFor(string clientId)
    {
        // Builds the list on every call. Four entries keep this cheap.
        List<string> bypassScopeValidationClientIdList = GetBypassScopeValidationClientsIds().ToList();
        return bypassScopeValidationClientIdList.Any(p => p.ToLower() == clientId?.ToLower());
    }

    private static IEnumerable<string> GetBypassScopeValidationClientsIds()
    {
        // Guid.ToString uses the lowercase hyphenated form. The comparison above is
        // case-insensitive anyway.
        yield return RobotOpenId.ToString();
        yield return SapSolmanOpenId;
        yield return SapSolmanLegacyOpenId;
        yield return IntegrationTestClientId;
    }
}
