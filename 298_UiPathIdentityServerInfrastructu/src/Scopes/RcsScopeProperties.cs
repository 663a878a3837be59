/*
 * Builds one ScopeProperties per Rcs scope definition, with IsInternal true and type User, and
 * stores the definition mapped to its Entity Framework entity by ToEntity.
 */
using System.Linq;
using Duende.IdentityServer.EntityFramework.Mappers;
using UiPath.IdentityServer.Common.Scopes;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Infrastructure.Scopes;

internal class RcsScopeProperties
{
    public static ScopeProperties[] GetScopeProperties() => RcsScopes.GetScopeDefinitions()
        .Select(s => new ScopeProperties
        {
            ScopeName = s.Name,
            IsInternal = true,
            Type = ApiScopeType.User,
            ApiScope = s.ToEntity()
        }).ToArray();
}
