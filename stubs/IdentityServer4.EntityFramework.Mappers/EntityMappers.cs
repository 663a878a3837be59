// Stand-in for the entity mappers of IdentityServer4.EntityFramework.Storage 3.0.0: they map with
// AutoMapper 9, whose type initializer throws on .NET 10, and no later served AutoMapper keeps the
// member they call. The same maps, made with Mapster: a list of strings is stored as rows of the one
// value, a dictionary as rows of key and value, claims as rows of type and value.
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using IdentityServer4.EntityFramework.Entities;
using Mapster;
using Models = IdentityServer4.Models;

namespace IdentityServer4.EntityFramework.StandIn
{
    public static class EntityMappers
    {
        private static readonly TypeAdapterConfig Config = CreateConfig();

        private static TypeAdapterConfig CreateConfig()
        {
            var config = new TypeAdapterConfig();
            Values(config, (string s) => new ClientGrantType { GrantType = s }, e => e.GrantType);
            Values(config, (string s) => new ClientRedirectUri { RedirectUri = s }, e => e.RedirectUri);
            Values(config, (string s) => new ClientPostLogoutRedirectUri { PostLogoutRedirectUri = s }, e => e.PostLogoutRedirectUri);
            Values(config, (string s) => new ClientScope { Scope = s }, e => e.Scope);
            Values(config, (string s) => new ClientIdPRestriction { Provider = s }, e => e.Provider);
            Values(config, (string s) => new ClientCorsOrigin { Origin = s }, e => e.Origin);
            Values(config, (string s) => new IdentityClaim { Type = s }, e => e.Type);
            Values(config, (string s) => new ApiResourceClaim { Type = s }, e => e.Type);
            Values(config, (string s) => new ApiScopeClaim { Type = s }, e => e.Type);
            Values(config, (Claim c) => new ClientClaim { Type = c.Type, Value = c.Value }, e => new Claim(e.Type, e.Value));
            Properties<ClientProperty>(config);
            Properties<IdentityResourceProperty>(config);
            Properties<ApiResourceProperty>(config);
            config.NewConfig<Models.ApiResource, ApiResource>().Map(d => d.Secrets, s => s.ApiSecrets);
            config.NewConfig<ApiResource, Models.ApiResource>().Map(d => d.ApiSecrets, s => s.Secrets);
            return config;
        }

        private static void Values<TValue, TEntity>(TypeAdapterConfig config,
            System.Linq.Expressions.Expression<System.Func<TValue, TEntity>> toEntity,
            System.Linq.Expressions.Expression<System.Func<TEntity, TValue>> toModel)
        {
            config.NewConfig<TValue, TEntity>().MapWith(toEntity);
            config.NewConfig<TEntity, TValue>().MapWith(toModel);
        }

        private static void Properties<TEntity>(TypeAdapterConfig config) where TEntity : Property, new()
        {
            config.NewConfig<IDictionary<string, string>, List<TEntity>>()
                .MapWith(d => d.Select(p => new TEntity { Key = p.Key, Value = p.Value }).ToList());
            config.NewConfig<List<TEntity>, IDictionary<string, string>>()
                .MapWith(l => l.ToDictionary(p => p.Key, p => p.Value));
        }

        public static Models.Client ToModel(this Client entity) => entity.Adapt<Models.Client>(Config);

        public static Client ToEntity(this Models.Client model) => model.Adapt<Client>(Config);

        public static Models.ApiResource ToModel(this ApiResource entity) => entity.Adapt<Models.ApiResource>(Config);

        public static ApiResource ToEntity(this Models.ApiResource model) => model.Adapt<ApiResource>(Config);

        public static Models.IdentityResource ToModel(this IdentityResource entity) => entity.Adapt<Models.IdentityResource>(Config);

        public static IdentityResource ToEntity(this Models.IdentityResource model) => model.Adapt<IdentityResource>(Config);

        public static Models.PersistedGrant ToModel(this PersistedGrant entity) => entity.Adapt<Models.PersistedGrant>(Config);

        public static PersistedGrant ToEntity(this Models.PersistedGrant model) => model.Adapt<PersistedGrant>(Config);

        public static void UpdateEntity(this Models.PersistedGrant model, PersistedGrant entity) => model.Adapt(entity, Config);
    }
}
