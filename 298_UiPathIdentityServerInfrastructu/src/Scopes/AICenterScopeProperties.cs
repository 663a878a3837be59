/*
 * Builds one ScopeProperties per AI Center scope definition, with IsInternal false and type
 * Application, and stores the definition mapped to its Entity Framework entity by ToEntity.
 */
using System.Linq;
using Duende.IdentityServer.EntityFramework.Mappers;
using UiPath.IdentityServer.Common.Scopes;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Infrastructure.Scopes;

public static class AICenterScopeProperties
{
    public static ScopeProperties[] GetScopeProperties() => AICenterScopes.GetScopeDefinitions()
        .Select(s => new ScopeProperties
        {
            ScopeName = s.Name,
            IsInternal = false,
            Type = ApiScopeType.Application,
            ApiScope = s.ToEntity()
        }).ToArray();
}
