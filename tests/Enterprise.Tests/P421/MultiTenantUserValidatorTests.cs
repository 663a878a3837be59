using System;
using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P007;
using Infrastructure.Data.Entities;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.MultiTenant.Identity.Identity;
using Xunit;

namespace Enterprise.Tests.P421
{
    /// <summary>The multi-tenant user store, validator and sign-in over the program's own context, on SQLite in memory.</summary>
    public class MultiTenantUserValidatorTests : IDisposable
    {
        private readonly SqliteConnection _connection = new SqliteConnection("DataSource=:memory:");
        private readonly ApplicationDbContext _db;
        private readonly Partition _first = new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Organization };
        private readonly Partition _second = new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Organization };

        public MultiTenantUserValidatorTests()
        {
            _connection.Open();
            _db = new ApplicationDbContext(new DbContextOptionsBuilder<ApplicationDbContext>().UseSqlite(_connection).Options);
            _db.Database.EnsureCreated();
            _db.Partitions.AddRange(_first, _second);
            _db.SaveChanges();
            var alice = new ApplicationUser { UserName = "alice", NormalizedUserName = "ALICE", MasterPartitionId = _first.Id, IsActive = true };
            _db.Users.Add(alice);
            _db.UserPartitions.Add(new UserPartition { UserId = alice.Id, PartitionId = _first.Id });
            _db.SaveChanges();
        }

        public void Dispose()
        {
            _db.Dispose();
            _connection.Dispose();
        }

        [Fact]
        public async Task UserNames_AreUniqueWithinAPartitionOnly()
        {
            var store = new MultiTenantUserStore(_db);
            var validator = new MultiTenantUserValidator(store);
            var manager = new UserManager<ApplicationUser>(store, Options.Create(new IdentityOptions()), new PasswordHasher<ApplicationUser>(),
                null, null, new UpperInvariantLookupNormalizer(), new IdentityErrorDescriber(), null, NullLogger<UserManager<ApplicationUser>>.Instance);

            var sameTenant = await validator.ValidateAsync(manager, new ApplicationUser { UserName = "Alice", MasterPartitionId = _first.Id });
            var otherTenant = await validator.ValidateAsync(manager, new ApplicationUser { UserName = "Alice", MasterPartitionId = _second.Id });
            var badName = await validator.ValidateAsync(manager, new ApplicationUser { UserName = "a b", MasterPartitionId = _second.Id });

            Assert.Equal("DuplicateUserName", Assert.Single(sameTenant.Errors).Code);
            Assert.True(otherTenant.Succeeded);
            Assert.Equal("InvalidUserName", Assert.Single(badName.Errors).Code);
        }

        [Fact]
        public async Task UserSearch_WithAPrefix_ListsOnlyTheUsersWhoseNamesStartWithIt()
        {
            _db.Users.Add(new ApplicationUser { UserName = "bob", NormalizedUserName = "BOB", MasterPartitionId = _first.Id, IsActive = true });
            _db.SaveChanges();
            var manager = new MultiTenantUserManager(new MultiTenantUserStore(_db), Options.Create(new IdentityOptions()), new PasswordHasher<ApplicationUser>(),
                Array.Empty<IUserValidator<ApplicationUser>>(), Array.Empty<IPasswordValidator<ApplicationUser>>(), new UpperInvariantLookupNormalizer(),
                new IdentityErrorDescriber(), null, NullLogger<UserManager<ApplicationUser>>.Instance, Proxy.Of<ISettingService>(_ => Task.FromResult<string>(null)));

            var users = await manager.GetUsersAsync("al", 0, 10, _first.Id);

            Assert.Equal("alice", Assert.Single(users).UserName);
        }

        [Fact]
        public async Task PasswordSignIn_OfAUserWithTwoFactor_AsksForTheSecondFactor()
        {
            var alice = _db.Users.Single();
            alice.TwoFactorEnabled = true;
            alice.PasswordHash = new PasswordHasher<ApplicationUser>().HashPassword(alice, "Secret1!");
            _db.SaveChanges();
            var settings = Proxy.Of<ISettingService>(_ => Task.FromResult<string>(null));
            var manager = new MultiTenantUserManager(new MultiTenantUserStore(_db), Options.Create(new IdentityOptions()), new PasswordHasher<ApplicationUser>(),
                Array.Empty<IUserValidator<ApplicationUser>>(), Array.Empty<IPasswordValidator<ApplicationUser>>(), new UpperInvariantLookupNormalizer(),
                new IdentityErrorDescriber(), null, NullLogger<UserManager<ApplicationUser>>.Instance, settings);
            manager.RegisterTokenProvider("Authenticator", Proxy.Of<IUserTwoFactorTokenProvider<ApplicationUser>>(_ => Task.FromResult(true)));
            // No device is remembered for the second factor, and every sign-in cookie is taken.
            var authentication = Proxy.Of<IAuthenticationService>(call => call.Method.Name == nameof(IAuthenticationService.AuthenticateAsync) ? Task.FromResult(AuthenticateResult.NoResult()) : Task.CompletedTask);
            var context = new DefaultHttpContext { RequestServices = new ServiceCollection().AddSingleton(authentication).BuildServiceProvider() };
            var signIn = new MultiTenantSignInManager(manager, new HttpContextAccessor { HttpContext = context },
                new UserClaimsPrincipalFactory<ApplicationUser>(manager, Options.Create(new IdentityOptions())), Options.Create(new IdentityOptions()),
                NullLogger<MultiTenantSignInManager>.Instance, new AuthenticationSchemeProvider(Options.Create(new AuthenticationOptions())), settings,
                Proxy.Of<IPartitionService>(_ => Task.FromResult(new Partition { Status = PartitionStatus.Active })), new DefaultUserConfirmation<ApplicationUser>());

            var result = await signIn.PasswordSignInAsync(alice, "Secret1!", false);

            Assert.False(result.Succeeded);
            Assert.True(result.RequiresTwoFactor);
        }
    }
}
