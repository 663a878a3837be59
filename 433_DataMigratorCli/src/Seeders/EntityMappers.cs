using IdentityServer4.EntityFramework.Entities;
using Mapster;
using Models = IdentityServer4.Models;

namespace DataMigrator.Cli.Seeders
{
    /// <summary>
    /// Maps the identity models that the seeder builds to the entities it stores, as the storage
    /// package's own mappers would: a list of strings becomes rows of the one value, a dictionary
    /// rows of key and value, an API resource's secrets its Secrets rows. Those mappers can't run
    /// here: they need a mapper library version whose type initializer throws on this runtime,
    /// and no later served version keeps the member they call.
    /// </summary>
    internal static class EntityMappers
    {
        private static readonly TypeAdapterConfig Config = CreateConfig();

        private static TypeAdapterConfig CreateConfig()
        {
            var config = new TypeAdapterConfig();
            config.NewConfig<string, ClientGrantType>().MapWith(s => new ClientGrantType { GrantType = s });
            config.NewConfig<string, ClientRedirectUri>().MapWith(s => new ClientRedirectUri { RedirectUri = s });
            config.NewConfig<string, ClientPostLogoutRedirectUri>().MapWith(s => new ClientPostLogoutRedirectUri { PostLogoutRedirectUri = s });
            config.NewConfig<string, ClientScope>().MapWith(s => new ClientScope { Scope = s });
            config.NewConfig<string, ClientIdPRestriction>().MapWith(s => new ClientIdPRestriction { Provider = s });
            config.NewConfig<string, ClientCorsOrigin>().MapWith(s => new ClientCorsOrigin { Origin = s });
            config.NewConfig<string, IdentityClaim>().MapWith(s => new IdentityClaim { Type = s });
            config.NewConfig<string, ApiResourceClaim>().MapWith(s => new ApiResourceClaim { Type = s });
            config.NewConfig<string, ApiScopeClaim>().MapWith(s => new ApiScopeClaim { Type = s });
            config.NewConfig<Models.ApiResource, ApiResource>().Map(d => d.Secrets, s => s.ApiSecrets);
            return config;
        }

        public static Client ToEntity(this Models.Client model) => model.Adapt<Client>(Config);

        public static IdentityResource ToEntity(this Models.IdentityResource model) => model.Adapt<IdentityResource>(Config);

        public static ApiResource ToEntity(this Models.ApiResource model) => model.Adapt<ApiResource>(Config);
    }
}
