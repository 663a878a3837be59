/*
 * Makes sure a tenant has its admin user and the roles that user belongs to, then returns the
 * user's id. Create looks the user up by the name admin and, only when none exists, builds it,
 * stores it, subscribes it to notifications and links it to the roles from GetOrCreateRoles. That
 * role list depends on the modern-roles flag: four named roles in the modern set, or the static
 * Administrator role, created together with Robot, in the classic set. Every step saves through
 * the one shared context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abp.Authorization.Users;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Authorization.Roles;
using UiPath.Orchestrator.Core.Services.Alerts;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData
{
    public class TenantRoleAndUserBuilder
    {
        private readonly UiPathDbContext _context;
        private readonly InitialSeedArguments _seedArguments;
        private readonly ISettingsProvider _settingsProvider;
        private readonly int _tenantId;
        private readonly string _tenantName;
        private readonly bool _modernRoles;

        public TenantRoleAndUserBuilder(UiPathDbContext context, InitialSeedArguments seedArguments, ISettingsProvider settingsProvider, int tenantId, string tenantName, bool modernRoles)
        {
            _context = context;
            _tenantId = tenantId;
            _settingsProvider = settingsProvider;
            _seedArguments = seedArguments;
            _tenantName = tenantName;
            _modernRoles = modernRoles;
        }

        public long Create()
        {
            // This is a lazy iterator: nothing is looked up or created until the foreach below
            // enumerates it, so when the admin user already exists no roles are touched here.
            var users = GetOrCreateRoles();
            var adminUser = _context.Users.FirstOrDefault(u => u.TenantId == _tenantId && u.UserName == "admin");
            if (adminUser == null)
            {
                adminUser = UiUser.CreateTenantAdminUser(_tenantId, "admin@defaulttenant.com", _seedArguments.DefaultTenantAdminPassword, _seedArguments.IsDefaultTenantPassOneTime, "", "");
                adminUser.Key = GetAdminUserKey();
                _context.Users.Add(adminUser);
                // Saved before the subscriptions and role links are added so the new user's Id is
                // already set when they use it.
                _context.SaveChanges();

                AlertSubscriptionsManager.GetAllNotificationSubscriptions(adminUser.Id, _tenantId)
                        .ToList()
                        .ForEach(notification => _context.NotificationSubscriptions.Add(notification));

                // Assign Admin to admin roles.
                foreach (var role in users)
                {
                    _context.UserRoles.Add(new UserRole(_tenantId, adminUser.Id, role.Id));
                }
                _context.SaveChanges();
            }
            return adminUser.Id;
        }

        private IEnumerable<UiRole> GetOrCreateRoles()
        {
            if (_modernRoles)
            {
                yield return GetOrCreateRole("Administrator");
                yield return GetOrCreateRole("Tenant Administrator");
                yield return GetOrCreateRole("Allow to be Folder Administrator");
                yield return GetOrCreateRole("Allow to be Automation User");
                yield break;
            }

            // In the classic set, Robot is created only alongside a missing Administrator, so an
            // existing Administrator without Robot stays that way.
            var adminRole = _context.Roles.FirstOrDefault(r => r.TenantId == _tenantId && r.Name == "Administrator");
            if (adminRole == null)
            {
                adminRole = _context.Roles.Add(new UiRole(_tenantId, "Administrator", "Administrator") { IsStatic = true });
                _context.Roles.Add(new UiRole(_tenantId, "Robot", "Robot") { IsStatic = true });
                _context.SaveChanges();
            }
            yield return adminRole;
        }

        private UiRole GetOrCreateRole(string name)
        {
            var adminRole = _context.Roles.FirstOrDefault(r => r.TenantId == _tenantId && r.Name == name);
            if (adminRole != null)
            {
                return adminRole;
            }
            // Roles created here, unlike the classic ones, are not marked static.
            adminRole = _context.Roles.Add(new UiRole(_tenantId, name, name));
            _context.Roles.Add(adminRole);
            _context.SaveChanges();
            return adminRole;
        }

        private Guid GetAdminUserKey()
        {
            // The Default tenant always gets the same fixed key, a development environment gets
            // the key DevEnvironmentData derives from the tenant name, and any other tenant gets a
            // fresh random key.
            if (string.Equals(_tenantName, "Default", StringComparison.InvariantCultureIgnoreCase))
                return new Guid("c9f640a1-033d-4485-b8c5-3202d0b038bf");
            if (_settingsProvider.IsDevelopmentEnvironment())
                return DevEnvironmentData.GetDefaultTenantAdminUserKey(_tenantName);
            return Guid.NewGuid();
        }
    }
}
