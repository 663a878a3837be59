/*
 * Defines the single Reinfer tenants scope, whose name already carries the "Reinfer." prefix. It
 * is published after ScopesHelper.ExtendWithReadAndWrite has extended it, as ApiScopes hidden from
 * discovery that use "Reinfer" as the service name.
 */
using System.Collections.Generic;
using System.Linq;

using Duende.IdentityServer.Models;

namespace UiPath.IdentityServer.Common.Scopes;

public static class ReinferScopes
{
    public const string ScopePrefix = "Reinfer.";

    public const string Tenants = "Reinfer.Tenants";

    private static readonly string[] _allScopes =
    {
        Tenants,
    };

    /// <summary>
    /// A new collection is built on every read, since the property is expression-bodied; All
    /// returns the unextended name alone.
    /// </summary>
    public static IReadOnlyCollection<string> AllExtended => ScopesHelper.ExtendWithReadAndWrite(_allScopes, null, null).AsReadOnly();
    public static IReadOnlyCollection<string> All => _allScopes;

    // Scope IDs contain the parents Ids followed by its ID as in: { ParentId.SubScopeId.ID }

    public static ApiScope[] GetScopeDefinitions() =>
        AllExtended
            .Select(scope => new ApiScope
            {
                Name = scope,
                DisplayName = scope,
                Description = ScopesHelper.GetReadWriteScopeDescription(scope, ScopePrefix, "Reinfer"),
                ShowInDiscoveryDocument = false,
            })
            .ToArray();
}
