/*
 * Fills an empty database with development data: a host tenant with its admin, 47 more tenants
 * each with an admin user, an extra host user, one Admin role, IdentityServer clients and
 * resources, and four external identity providers. SeedAllAsync runs the steps in a fixed order
 * that the code depends on. Tenants are saved before users so partition ids exist, and the host
 * tenant is seeded before any role assignment because that step sets _hostRoleId. Writes go
 * through the application context, the IdentityServer configuration context and the user manager,
 * and most steps save right away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.StandIn;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Identity;

namespace UiPath.IdentityServer.Web.Temp
{
    public class SeedDataService : ISeedDataService
    {
        private readonly ApplicationDbContext _applicationDbContext;
        private readonly MultiTenantUserManager _userManager;
        private readonly PersistedGrantDbContext _persistedGrantDbContext;
        private readonly IdentityServerConfigurationDbContext _configurationDbContext;
        private readonly ILogger<SeedDataService> _logger;
        private readonly ILookupNormalizer _lookupNormalizer;
        /// <summary>
        /// Null until the host tenant is seeded; SetHostAdminRoleAsync casts it to Guid, so calling
        /// that method before the host role exists throws.
        /// </summary>
        private Guid? _hostRoleId;

        /// <summary>
        /// Maps each of 45 tenant names to one key that SeedDevTenantsAndUsersAync uses both as the
        /// tenant partition's GlobalId and as its admin user's Id.
        /// </summary>
        private static Dictionary<string, string> OrchestratorDevDefaultTenantsKeys { get; } = new Dictionary<string, string>()
        {
            {"Default1",  "48ad8025-853e-472f-8018-fab3db2f032e"},
            {"Default2",  "ee79df7e-4a22-4296-9c71-a06c9fa68318"},
            {"Default3",  "a25e0f7b-f033-4d08-a115-8af9d85a8a76"},
            {"Default4",  "479fb492-a5a6-4aed-b3b6-55c9ffd2e787"},
            {"Default5",  "0b6bb6c3-aca6-452b-af79-fdc27b105ad2"},
            {"Default6",  "731bdad2-67e5-479e-88d4-09bf604e2d73"},
            {"Default7",  "f60b4290-b256-4ab3-b32c-02300c5ad232"},
            {"Default8",  "a283057c-3532-4141-a3a5-3cba16027a1f"},
            {"Default9",  "ade1b1e3-571c-4bd2-a5aa-25bf18eeed6e"},
            {"Default10", "0c851dae-a1ed-493c-9a10-e9603e7907da"},
            {"Default11", "c3ce0619-5245-4fd5-8c18-c487f26e858e"},
            {"Default12", "1daffb40-fa95-4d25-809b-ce53f1757173"},
            {"Default13", "26823286-0e56-473d-9fb9-56d37d72558b"},
            {"Default14", "ed2d80a1-179e-45d9-9271-8a31767ec1f1"},
            {"Default15", "0c32e5d7-0ed2-4b66-9653-6f396f4332e3"},
            {"Default16", "c48125ab-b0d6-4a64-8219-cd68119afa4c"},
            {"Default17", "6c5bf3ee-8568-43a6-b82a-fe9ba713f1ce"},
            {"Default18", "1f0c07f5-f43c-4154-b232-39cec15e2a6f"},
            {"Default19", "8b7ebb8b-439f-427d-a8cc-742519a70ea5"},
            {"Default20", "39105c59-d1c3-4b0e-894d-b7a4d62a02d5"},
            {"Default21", "4c9cba38-bf97-4c96-b6f4-cbc79a9b8e30"},
            {"Default22", "7c711082-5087-428f-8784-cb3bf1f82c93"},
            {"Default23", "c2648402-66e1-4672-9d6b-1a93272209ad"},
            {"Default24", "13c8446a-f56c-4f7c-8353-a38e53b34135"},
            {"Default25", "3e9272b8-d539-414a-ad8e-d687be03aa8a"},
            {"Default26", "ac55baa4-6080-4bcb-a5be-dfbe75533201"},
            {"Default27", "4896860e-4b7f-44b4-abb1-2b2fe9c3773a"},
            {"Default28", "e01d0ede-1642-497d-ad58-216b72f0ebe4"},
            {"Default29", "a051415a-9d5f-4d12-bf30-1a0d4fdeb5ab"},
            {"Default30", "dcf282c8-e1b2-41b0-a7b1-31a09dbf0aa6"},
            {"Default31", "49cd2e0e-ab45-4078-bb2d-aa4e78288531"},
            {"Default32", "7f8c16c0-c513-48a3-91cd-4ea87d1b27d1"},
            {"Default33", "86e1015c-9ae9-449b-a705-1983bc4952df"},
            {"Default34", "5bb2ee90-1a52-497a-909b-2361d5761864"},
            {"Default35", "af4aa7ba-8a69-46cb-9adb-33548f62da9a"},
            {"Default36", "1d80ffae-69f6-4f93-8196-efae72cacf2e"},
            {"Default37", "b9b970e9-a089-4931-a3ab-d40a44a6b864"},
            {"Default38", "4ea2f2f5-eb3e-4e85-aa5c-983a1136674b"},
            {"Default39", "44b91534-9704-4365-9688-895a31e515c7"},
            {"Default40", "fa6df284-2e60-4c3e-84f3-73ac8525296d"},
            {"Default41", "568d02a9-a3bf-4a9d-9bef-bd71375c5c90"},
            {"Default42", "82cfaf45-7db7-42fa-97e6-966946feb96c"},
            {"Default43", "6bf8c675-18c8-4d1b-b4c4-97745094c76f"},
            {"Default44", "00e700a3-4c2f-4886-823b-e107839f06b8"},
            {"Default45", "4fb1c632-1c07-446d-99fe-d34b4f58de46"},
        };

        public SeedDataService(
            ApplicationDbContext applicationDbContext,
            MultiTenantUserManager userManager,
            PersistedGrantDbContext persistedGrantDbContext,
            IdentityServerConfigurationDbContext configurationDbContext,
            ILogger<SeedDataService> logger,
            ILookupNormalizer lookupNormalizer)
        {
            _applicationDbContext = applicationDbContext;
            _userManager = userManager;
            _configurationDbContext = configurationDbContext;
            _persistedGrantDbContext = persistedGrantDbContext;
            _lookupNormalizer = lookupNormalizer;
            _logger = logger;
        }

        /// <summary>
        /// Returns true or throws; there is no path that returns false. The host partition gets a
        /// random GlobalId. It is first stored as part of the host tenant, so its Id is set before
        /// SeedUser and SeedExternalIdentityProviders read it.
        /// </summary>
        public async Task<bool> SeedAllAsync()
        {
            var hostPartition = new Partition()
            {
                Type = PartitionType.Host,
                Status = PartitionStatus.Active,
                GlobalId = Guid.NewGuid()
            };

            await SeedDevTenantsAndUsersAync(hostPartition);
            var user = await SeedUser("Alice", "Smith", hostPartition);

            // Gives the second host user the same Admin role created while seeding the host
            // tenant.
            await SetHostAdminRoleAsync(user);

            await SeedClientsAsync();

            SeedExternalIdentityProviders(hostPartition.Id);

            return true;
        }

        /// <summary>
        /// Creates a user whose email is built from the first name and whose master partition is
        /// the given one, using a fixed password. Any Identity failure surfaces as an exception
        /// from CreateUserInPartitionAsync.
        /// </summary>
        private async Task<ApplicationUser> SeedUser(string name, string lastName, Partition partition)
        {
            var user = new ApplicationUser()
            {
                UserName = name,
                Email = $"{name}@sample-company.example",
                EmailConfirmed = false,
                IsActive = true,
                Type = Infrastructure.Data.Enums.UserType.User,
                Name = name,
                Surname = lastName,
                MasterPartitionId = partition.Id
            };

            await CreateUserInPartitionAsync(user, "Pass123$", partition);

            return user;
        }

        /// <summary>
        /// Throws with the first Identity error if creation fails, so no membership row is added
        /// for an Id that does not exist.
        /// </summary>
        private async Task CreateUserInPartitionAsync(ApplicationUser user, string password, Partition partition)
        {
            IdentityResult addUserToDb = await _userManager.CreateAsync(user, password);
            if (!addUserToDb.Succeeded)
            {
                throw new Exception(addUserToDb.Errors.First().Description);
            }

            // user.Id is read after CreateAsync, so the membership row uses the Id the manager
            // stored for the new user.
            _applicationDbContext.UserPartitions.Add(new global::Infrastructure.Data.Entities.UserPartition
            {
                UserId = user.Id,
                PartitionId = partition.Id,
                CreationTime = DateTime.UtcNow
            });

            // Saved synchronously right away, so the membership exists before the caller moves on,
            // for example before SetHostAdminRoleAsync.
            _applicationDbContext.SaveChanges();
        }

        /// <summary>
        /// Maps the in-memory IdentityServer models to EF entities with ToEntity and saves in three
        /// batches: clients, then identity resources, then API resources from both sources
        /// together.
        /// </summary>
        private async Task SeedClientsAsync()
        {
            _logger.LogDebug("Seeding Identity Server database..........");

            foreach (var client in IdentityServerTempConfiguration.GetIdentityServerClients())
            {
                await _configurationDbContext.Clients.AddAsync(client.ToEntity());
            }
            await _configurationDbContext.SaveChangesAsync();

            foreach (var client in IdentityServerResources.GetIdentityResources())
            {
                await _configurationDbContext.IdentityResources.AddAsync(client.ToEntity());
            }
            await _configurationDbContext.SaveChangesAsync();

            foreach (var res in IdentityServerResources.GetApiResources())
            {
                await _configurationDbContext.ApiResources.AddAsync(res.ToEntity());
            }
            foreach (var res in IdentityServerTempConfiguration.GetTempApiResources())
            {
                await _configurationDbContext.ApiResources.AddAsync(res.ToEntity());
            }
            await _configurationDbContext.SaveChangesAsync();

            _logger.LogDebug("Seeding Identity Server database..........Done");
        }

        /// <summary>
        /// Adds four providers to the host partition: an Azure AD one, Windows, Google and a SAML2
        /// provider. A single SaveChanges at the end stores all of them together.
        /// </summary>
        private void SeedExternalIdentityProviders(int hostPartitionId)
        {
            var aad = new ExternalIdentityProvider
            {
                PartitionId = hostPartitionId,
                DisplayName = "AzureADProvider-UiPath",
                AuthenticationScheme = "AzureAD",
                Authority = "https://login.microsoftonline.com/<AZURE_AD_TENANT_ID>/v2.0/",
                ClientId = "<AZURE_AD_CLIENT_ID>",
                ClientSecret = "<AZURE_AD_CLIENT_SECRET>",
                IsActive = true,
            };
            _applicationDbContext.ExternalIdentityProviders.Add(aad);

            var windows = new ExternalIdentityProvider
            {
                PartitionId = hostPartitionId,
                DisplayName = "Windows",
                AuthenticationScheme = "Windows.Scheme",
                IsActive = true,
            };
            _applicationDbContext.ExternalIdentityProviders.Add(windows);

            var google = new ExternalIdentityProvider
            {
                PartitionId = hostPartitionId,
                DisplayName = "Google",
                AuthenticationScheme = "google",
                Authority = "https://Google.com",
                ClientId = "<GOOGLE_CLIENT_ID>",
                ClientSecret = "<GOOGLE_CLIENT_SECRET>",
                IsActive = true,
            };
            _applicationDbContext.ExternalIdentityProviders.Add(google);

            // The SAML2 settings are not stored as columns. They are serialized to JSON in the
            // provider's Settings string, and the signing certificate is referenced by a relative
            // file path.
            var saml2Settings = new Saml2ProviderSettings
            {
                ServiceProviderEntityId = "https://localhost:44351/identity/",
                IdentityProviderEntityId = "http://www.okta.com/<OKTA_APP_ID>",
                SingleSignOnServiceUrl = "https://saml-provider.example/app/sample_identity_app/<OKTA_APP_ID>/sso/saml",
                AllowUnsolicitedAuthnResponse = true,
                Saml2BindingType = Sustainsys.Saml2.WebSso.Saml2BindingType.HttpRedirect,
                SigningCertificateLocation = new X509CertificateLocation { Filename = "Temp/okta/okta-e2e-identity.cert" }
            };
            var saml2Provider = new ExternalIdentityProvider
            {
                DisplayName = "Saml2-OKTA",
                AuthenticationScheme = "Saml2",
                IsActive = true,
                PartitionId = hostPartitionId,
                Settings = JsonConvert.SerializeObject(saml2Settings),
            };
            _applicationDbContext.ExternalIdentityProviders.Add(saml2Provider);
            _applicationDbContext.SaveChanges();
        }

        /// <summary>
        /// Seeds the host tenant first, since only that call creates the Admin role and sets
        /// _hostRoleId. Then it seeds a fixed-key tenant, a tenant with random keys and a custom
        /// user, and one tenant per dictionary entry: 48 tenants in all.
        /// </summary>
        private async Task SeedDevTenantsAndUsersAync(Partition hostPartition)
        {
            _logger.LogDebug("Started seeding database with orchestrator development tenants and users..........");

            // For the host, tenantKey is random but unused, because the passed partition already
            // carries the GlobalId from SeedAllAsync.
            await SeedDevTenantAndUserAsync("host", Guid.NewGuid().ToString(), "7f36fcc2-b822-430b-ae30-5ecfbacac186", hostPartition, "3edcVFR$");
            await SeedDevTenantAndUserAsync("default", "efd6ce42-779d-4bc9-a28e-a7934aae3736", "c9f640a1-033d-4485-b8c5-3202d0b038bf");
            await SeedDevTenantAndUserAsync("DevTestingdefault", Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), password: "Pass123$", username: "Bob");

            foreach (var keyPair in OrchestratorDevDefaultTenantsKeys)
            {
                // Key and Value are both passed, so for Default1 the partition GlobalId and the
                // admin's user Id are the same Guid.
                await SeedDevTenantAndUserAsync(keyPair.Key, keyPair.Value, keyPair.Value);
            }

            _logger.LogDebug("Seeding database with orchestrator development tenants and users..........Done");
        }

        /// <summary>
        /// Null or whitespace password and username fall back to a fixed password and to admin.
        /// Without a partition, a new active Tenant-type partition is built. Its GlobalId is parsed
        /// from tenantKey, and new Guid throws FormatException on a malformed key.
        /// </summary>
        private async Task SeedDevTenantAndUserAsync(
            string tenantName,
            string tenantKey,
            string adminKey,
            Partition partition = null,
            string password = null,
            string username = null)
        {
            if (string.IsNullOrWhiteSpace(password))
            {
                password = "890iop";
            }

            if (string.IsNullOrWhiteSpace(username))
            {
                username = "admin";
            }

            if (partition == null)
            {
                partition = new Partition()
                {
                    Type = PartitionType.Tenant,
                    Status = PartitionStatus.Active,
                    GlobalId = new Guid(tenantKey)
                };
            }

            // The tenant copies its GlobalId from the partition and references it through the
            // navigation property. Adding the tenant therefore stores the partition too.
            var tenant = new Tenant()
            {
                Name = tenantName,
                NormalizedName = _lookupNormalizer.NormalizeName(tenantName),
                EnableBasicAuth = true,
                GlobalId = partition.GlobalId,
                IsActive = true,
                Partition = partition,
                IsDeleted = false,
            };

            await _applicationDbContext.Tenants.AddAsync(tenant);
            // Saved before the user is built so partition.Id is populated for MasterPartitionId
            // and for the UserPartition row.
            _applicationDbContext.SaveChanges();

            // The user Id is preset from adminKey instead of being generated. The surname joins
            // username and tenant name, so admin in tenant default gets admin_default.
            var user = new ApplicationUser()
            {
                UserName = username,
                Email = $"{username}@defaulttenant.com",
                EmailConfirmed = false,
                IsActive = true,
                Type = Infrastructure.Data.Enums.UserType.User,
                Id = new Guid(adminKey),
                Name = username,
                Surname = username + "_" + tenantName,
                MasterPartitionId = partition.Id
            };

            await CreateUserInPartitionAsync(user, password, partition);

            // Only the host partition has Type Host, so in this seeding the role is created and
            // _hostRoleId set exactly once.
            if (partition.Type == PartitionType.Host)
            {
                var role = await SeedHostAdminRoleAsync(partition);
                _hostRoleId = role.Id;
                await SetHostAdminRoleAsync(user);
            }
        }

        /// <summary>
        /// Adds the user-role join row directly through the context instead of the user manager,
        /// and saves immediately.
        /// </summary>
        private async Task SetHostAdminRoleAsync(ApplicationUser user)
        {
            await _applicationDbContext.UserRoles.AddAsync(new IdentityUserRole<Guid>
            {
                UserId = user.Id,
                RoleId = (Guid)_hostRoleId
            });
            await _applicationDbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Creates a role scoped to the host partition. Its normalized name is computed with
        /// ToUpperInvariant, giving ADMIN, instead of through _lookupNormalizer. It is saved at
        /// once so role.Id is available to the caller.
        /// </summary>
        private async Task<ApplicationRole> SeedHostAdminRoleAsync(Partition hostPartition)
        {
            var role = new ApplicationRole()
            {
                Name = "Admin",
                NormalizedName = "Admin".ToUpperInvariant(),
                PartitionId = hostPartition.Id
            };

            await _applicationDbContext.Roles.AddAsync(role);
            await _applicationDbContext.SaveChangesAsync();

            return role;
        }
    }
}
