/*
 * Builds one ScopeProperties per SRS scope definition, with IsInternal true and type
 * UserAndApplication, and stores the definition mapped to its Entity Framework entity by ToEntity.
 */
using System.Linq;
using Duende.IdentityServer.EntityFramework.Mappers;
using UiPath.IdentityServer.Common.Scopes;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Infrastructure.Scopes;

public static class SRSScopeProperties
{
    public static ScopeProperties[] GetScopeProperties() => SRSScopes.GetScopeDefinitions()
        .Select(s => new ScopeProperties
        {
            ScopeName = s.Name,
            IsInternal = true,
            Type = ApiScopeType.UserAndApplication,
            ApiScope = s.ToEntity()
        }).ToArray();
}
