using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P007;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Infrastructure.Repositories;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.Web.Application.Services;
using UiPath.IdentityServer.Web.Application.Services.Interfaces;
using Xunit;

namespace Enterprise.Tests.P191
{
    /// <summary>The user service's jobs over the program's own context on SQLite in memory; the active partition is the host.</summary>
    public partial class IdentityServerWebTests
    {
        /// <summary>The codes that the service put into the emailed links, and the mails sent.</summary>
        private readonly List<string> _codes = new List<string>();
        private readonly List<string> _mails = new List<string>();

        private UserService Users()
        {
            _db.Roles.Add(new ApplicationRole { Id = Guid.NewGuid(), Name = "Admin", NormalizedName = "ADMIN", PartitionId = _active.Id });
            _db.SaveChanges();
            var partitions = Proxy.Of<IPartitionService>(call => Task.FromResult(call.Method.Name == nameof(IPartitionService.GetHostPartitionAsync)
                ? _active : _db.Partitions.Find(call.Arguments[0] is Guid id ? _db.Partitions.Single(p => p.GlobalId == id).Id : call.Arguments[0])));
            var settings = new SettingService(_db, null, null, null, null, partitions, NullLogger<SettingService>.Instance);
            var identity = new IdentityOptions();
            identity.Tokens.EmailConfirmationTokenProvider = MultiTenantEmailConfirmationTokenProvider.EmailConfirmationTokenProvider;
            var manager = new MultiTenantUserManager(new MultiTenantUserStore(_db), Options.Create(identity), new PasswordHasher<ApplicationUser>(),
                Array.Empty<IUserValidator<ApplicationUser>>(), Array.Empty<IPasswordValidator<ApplicationUser>>(), new UpperInvariantLookupNormalizer(),
                new IdentityErrorDescriber(), null, NullLogger<UserManager<ApplicationUser>>.Instance, settings);
            var protection = new EphemeralDataProtectionProvider();
            manager.RegisterTokenProvider(MultiTenantEmailConfirmationTokenProvider.EmailConfirmationTokenProvider, new MultiTenantEmailConfirmationTokenProvider(protection,
                Options.Create(new DataProtectionTokenProviderOptions()), NullLogger<DataProtectorTokenProvider<ApplicationUser>>.Instance));
            manager.RegisterTokenProvider(TokenOptions.DefaultProvider, new DataProtectorTokenProvider<ApplicationUser>(protection,
                Options.Create(new DataProtectionTokenProviderOptions()), NullLogger<DataProtectorTokenProvider<ApplicationUser>>.Instance));
            var links = Proxy.Of<IUrlHelperService>(call => { _codes.Add((string)call.Arguments[1]); return "http://127.0.0.1/link"; });
            var templates = Proxy.Of<IEmailTemplateProvider>(call => Task.FromResult(call.Method.Name));
            var email = Proxy.Of<IEmailService>(call => { _mails.Add(((ApplicationUser)call.Arguments[0]).UserName + ":" + call.Arguments[2]); return Task.CompletedTask; });
            var tenants = Proxy.Of<ITenantService>(call => Task.FromResult(Equals(call.Arguments[0], "Default") ? new Tenant { PartitionId = _active.Id } : null));
            var audit = Proxy.Of<IAuditService>(_ => Task.CompletedTask);
            return new UserService(manager, NullLogger<UserService>.Instance, email, settings, templates, tenants, partitions, null, links, _db,
                new PasswordHasher<ApplicationUser>(), new UserPartitionService(_db, NullLogger<UserPartitionService>.Instance, new UpperInvariantLookupNormalizer()),
                new UserGroupStore(_db), new GroupStore(_db), Options.Create(new AppSettings()), audit);
        }

        [Fact]
        public async Task CreateUser_ReplacesTheSameNameMakesHostUsersAdmins_AndItsMailedCodeConfirmsTheEmail()
        {
            var service = Users();
            var user = new ApplicationUser { UserName = "alice", Email = "alice@example.com", MasterPartitionId = _active.Id };

            var (badGroups, _) = await service.CreateUserAsync(new ApplicationUser { UserName = "bob", MasterPartitionId = _active.Id }, "Secret1!", true, new[] { Guid.NewGuid() });
            var (result, id) = await service.CreateUserAsync(user, "Secret1!", true, null, new[] { new UserLoginInfo("Windows", "S-1-5-99", "Windows") });

            Assert.Equal("GroupsNotFoundInPartition", Assert.Single(badGroups.Errors).Code);
            Assert.True(result.Succeeded);
            Assert.Equal(id, Assert.Single(_db.Users.AsNoTracking().Where(u => u.UserName == "alice")).Id);
            Assert.NotEqual(_alice.Id, id);
            Assert.Equal("Windows.Scheme", _db.UserLogins.AsNoTracking().Single(l => l.UserId == id).LoginProvider);
            Assert.True(await service.IsInHostAdminRole(user));
            Assert.False(await service.IsInHostAdminRole(_alice));
            Assert.Equal("alice:GetConfirmationEmailBody", Assert.Single(_mails));
            Assert.False((await service.ConfirmEmailAsync(id.Value, "bad")).Succeeded);
            Assert.False((await service.ConfirmEmailAsync(Guid.NewGuid(), _codes[0])).Succeeded);
            Assert.True((await service.ConfirmEmailAsync(id.Value, _codes[0])).Succeeded);
            Assert.True(_db.Users.AsNoTracking().Single(u => u.Id == id).EmailConfirmed);
        }

        [Fact]
        public async Task CreateUsers_PutsAllIntoThePartition_AndRefusesTakenIdsAndEmptyLists()
        {
            var service = Users();
            var users = new[] { new ApplicationUser { UserName = "bob" }, new ApplicationUser { UserName = "carol", MasterPartitionId = _active.Id } };

            var (taken, none) = await service.CreateUsersAsync(new[] { new ApplicationUser { Id = _alice.Id, UserName = "dave" } }, _inactive.Id);
            var (result, created) = await service.CreateUsersAsync(users, _inactive.Id);

            Assert.Equal("DuplicateUserId", Assert.Single(taken.Errors).Code);
            Assert.Empty(none);
            Assert.True(result.Succeeded);
            Assert.Equal(2, created.Count());
            Assert.All(_db.Users.AsNoTracking().Where(u => u.UserName == "bob" || u.UserName == "carol"), u => Assert.Equal(_inactive.Id, u.MasterPartitionId));
            Assert.Equal(2, _db.UserPartitions.AsNoTracking().Count(p => p.PartitionId == _inactive.Id));
            await Assert.ThrowsAsync<ArgumentException>(() => service.CreateUsersAsync(Array.Empty<ApplicationUser>(), _inactive.Id));
        }

        [Fact]
        public async Task UpdateUser_RotatesAChangedPassword_AndRefusesLeavingEveryoneOrAnExternalUsersEmailChange()
        {
            var service = Users();
            _alice.PasswordHash = new PasswordHasher<ApplicationUser>().HashPassword(_alice, "Secret1!");
            _db.SaveChanges();
            var oldHash = _alice.PasswordHash;
            var everyone = UiPath.IdentityServer.Common.Constants.WellKnownGroupIds[UiPath.IdentityServer.Common.Constants.WellKnownGroups.Everyone];

            var leave = await service.UpdateUserAsync(_alice, null, null, new[] { everyone });
            var updated = await service.UpdateUserAsync(_alice, "Secret2!");
            _alice.Email = "new@example.com";
            var email = await service.UpdateUserAsync(_alice, null);

            Assert.Equal("UserMustBeInEveryoneGroup", Assert.Single(leave.Errors).Code);
            Assert.True(updated.Succeeded);
            Assert.Equal(oldHash, _db.UserPreviousPasswords.AsNoTracking().Single(p => p.UserId == _alice.Id).PasswordHash);
            Assert.Equal("EmailAddressCannotBeChanged", Assert.Single(email.Errors).Code);
        }

        [Fact]
        public async Task SoftDeleteUser_FlagsTheUserAndDropsItsMemberships()
        {
            var service = Users();

            Assert.False(await service.SoftDeleteUserAsync(null));
            Assert.True(await service.SoftDeleteUserAsync(_alice));

            Assert.True(_db.Users.IgnoreQueryFilters().AsNoTracking().Single(u => u.Id == _alice.Id).IsDeleted);
            Assert.Empty(_db.UserPartitions.IgnoreQueryFilters().AsNoTracking().Where(p => p.UserId == _alice.Id));
        }

        [Fact]
        public async Task ChangeUserPassword_KeepsTheOldHash_RefusesAWrongPassword_AndALockedOutUser()
        {
            var service = Users();
            _alice.PasswordHash = new PasswordHasher<ApplicationUser>().HashPassword(_alice, "Secret1!");
            _alice.IsFirstLogin = true;
            _db.SaveChanges();
            var oldHash = _alice.PasswordHash;

            var wrong = await service.ChangeUserPasswordAsync(_alice, "nope", "Secret2!");
            var changed = await service.ChangeUserPasswordAsync(_alice, "Secret1!", "Secret2!");
            _db.Settings.Add(new Setting { Key = "Auth.UserLockOut.IsEnabled", Value = "true", PartitionId = _active.Id });
            _alice.LockoutEnabled = true;
            _alice.LockoutEnd = DateTimeOffset.UtcNow.AddHours(1);
            _db.SaveChanges();

            Assert.False(wrong.Succeeded);
            Assert.True(changed.Succeeded);
            Assert.False(_alice.IsFirstLogin);
            Assert.Equal(oldHash, _db.UserPreviousPasswords.AsNoTracking().Single(p => p.UserId == _alice.Id).PasswordHash);
            Assert.False((await service.ChangeUserPasswordAsync(null, "a", "b")).Succeeded);
            await Assert.ThrowsAsync<ArgumentException>(() => service.ChangeUserPasswordAsync(_alice, "Secret2!", "Secret3!"));
        }

        [Fact]
        public async Task ResetPassword_WorksWithTheCodeMailedToAConfirmedUserOfTheTenant()
        {
            var service = Users();
            _alice.PasswordHash = new PasswordHasher<ApplicationUser>().HashPassword(_alice, "Secret1!");
            _db.SaveChanges();

            await service.SendResetPasswordEmailAsync("alice", "Default");
            await service.SendResetPasswordEmailAsync("alice", "Other");
            Assert.Empty(_mails);
            _alice.EmailConfirmed = true;
            _db.SaveChanges();
            await service.SendResetPasswordEmailAsync("alice", "Default");

            Assert.Equal("alice:GetForgotPasswordEmailBodyAsync", Assert.Single(_mails));
            Assert.False((await service.ResetPasswordAsync(Guid.NewGuid(), _codes[0], "Secret2!")).Succeeded);
            Assert.True((await service.ResetPasswordAsync(_alice.Id, _codes[0], "Secret2!")).Succeeded);
            Assert.False((await service.ResetPasswordAsync(_alice.Id, "bad", "Secret3!")).Succeeded);
            var stored = _db.Users.AsNoTracking().Single(u => u.Id == _alice.Id);
            Assert.Equal(PasswordVerificationResult.Success, new PasswordHasher<ApplicationUser>().VerifyHashedPassword(stored, stored.PasswordHash, "Secret2!"));
            Assert.False(stored.IsFirstLogin);
            Assert.Single(_db.UserPreviousPasswords.AsNoTracking().Where(p => p.UserId == _alice.Id));
        }

        [Fact]
        public async Task GetUserTenants_ListsTheTenantsOfTheUsersPartitions()
        {
            _db.Tenants.AddRange(new Tenant { Name = "Default", NormalizedName = "DEFAULT", GlobalId = Guid.NewGuid(), PartitionId = _active.Id },
                new Tenant { Name = "Other", NormalizedName = "OTHER", GlobalId = Guid.NewGuid(), PartitionId = _inactive.Id });
            _db.SaveChanges();

            var tenants = await Users().GetUserTenantsAsync(new[] { _alice, _alice });

            Assert.Equal("Default", Assert.Single(tenants).Name);
        }
    }
}
