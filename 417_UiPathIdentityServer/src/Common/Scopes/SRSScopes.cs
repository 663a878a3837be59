/*
 * Defines three SRS scopes that already carry the "SRS." prefix and publishes their
 * ScopesHelper-extended forms as ApiScopes hidden from discovery. Their descriptions name "SRS" as
 * the service.
 */
using System.Collections.Generic;
using System.Linq;

using Duende.IdentityServer.Models;

namespace UiPath.IdentityServer.Common.Scopes;

public static class SRSScopes
{
    public const string ScopePrefix = "SRS.";

    public const string Recommendations = "SRS.Recommendations";
    public const string Search = "SRS.Search";
    public const string PartitionManagement = "SRS.PartitionManagement";

    private static readonly string[] _allScopes =
    {
        Recommendations,
        Search,
        PartitionManagement,
    };

    /// <summary>
    /// The set passed as the third argument repeats all three scope names; what that set changes is
    /// decided inside ScopesHelper. A new list is built on every read, unlike the fixed array
    /// behind All.
    /// </summary>
    public static IReadOnlyCollection<string> AllExtended => ScopesHelper.ExtendWithReadAndWrite(_allScopes, null, new HashSet<string>()
    {
        Recommendations,
        Search,
        PartitionManagement,
    }).AsReadOnly();

    public static IReadOnlyCollection<string> All => _allScopes;

    public static ApiScope[] GetScopeDefinitions() =>
        AllExtended
            .Select(scope => new ApiScope
            {
                Name = scope,
                DisplayName = scope,
                Description = ScopesHelper.GetReadWriteScopeDescription(scope, ScopePrefix, "SRS"),
                ShowInDiscoveryDocument = false,
            })
            .ToArray();
}
