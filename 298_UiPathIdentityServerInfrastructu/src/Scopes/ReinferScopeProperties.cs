/*
 * Builds one ScopeProperties per Reinfer scope definition, with IsInternal true and type
 * UserAndApplication, and stores the definition mapped to its Entity Framework entity by ToEntity.
 */
using System.Linq;
using Duende.IdentityServer.EntityFramework.Mappers;
using UiPath.IdentityServer.Common.Scopes;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Infrastructure.Scopes;

public static class ReinferScopeProperties
{
    public static ScopeProperties[] GetScopeProperties() => ReinferScopes.GetScopeDefinitions()
        .Select(s => new ScopeProperties
        {
            ScopeName = s.Name,
            IsInternal = true,
            Type = ApiScopeType.UserAndApplication,
            ApiScope = s.ToEntity()
        }).ToArray();
}
