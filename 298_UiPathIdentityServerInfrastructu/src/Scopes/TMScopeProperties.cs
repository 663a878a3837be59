/*
 * Builds one ScopeProperties per TM scope definition, with IsInternal false and type
 * UserAndApplication, and stores the definition mapped to its Entity Framework entity by ToEntity.
 */
using System.Linq;
using Duende.IdentityServer.EntityFramework.Mappers;
using UiPath.IdentityServer.Common.Scopes;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Infrastructure.Scopes;

internal class TMScopeProperties
{
    public static ScopeProperties[] GetScopeProperties() => TMScopes.GetScopeDefinitions()
        .Select(s => new ScopeProperties
        {
            ScopeName = s.Name,
            IsInternal = false,
            Type = ApiScopeType.UserAndApplication,
            ApiScope = s.ToEntity()
        }).ToArray();
}
