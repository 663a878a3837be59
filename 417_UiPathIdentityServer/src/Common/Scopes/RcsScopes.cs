/*
 * Publishes two Resource Catalog scopes whose names already carry the "RCS." prefix as ApiScopes
 * hidden from the discovery document. They are used exactly as written, with no extended variants.
 */
using System.Collections.Generic;
using System.Linq;

using Duende.IdentityServer.Models;

namespace UiPath.IdentityServer.Common.Scopes;

public static class RcsScopes
{
    public const string ScopePrefix = "RCS.";

    public const string FolderAuthorization = "RCS.FolderAuthorization";
    public const string TagsManagement = "RCS.TagsManagement";

    public static IReadOnlyCollection<string> All => AllScopes;

    private static readonly string[] AllScopes =
    {
        FolderAuthorization,
        TagsManagement,
    };

    /// <summary>
    /// Descriptions come from ScopesHelper, given the prefix to strip and "ResourceCatalog" as the
    /// service name.
    /// </summary>
    public static ApiScope[] GetScopeDefinitions() =>
        All
            .Select(scope => new ApiScope
            {
                Name = scope,
                DisplayName = scope,
                Description = ScopesHelper.GetReadWriteScopeDescription(scope, ScopePrefix, "ResourceCatalog"),
                ShowInDiscoveryDocument = false,
            })
            .ToArray();
}
