/*
 * Seeds host-level identity rows, those with a null TenantId: an Administrator role, an admin user
 * and a service account user. Each is inserted only if a row with that name is not already
 * present. The role is saved first, then the admin user, whose password comes from the seed
 * arguments and is hashed. A final SaveChanges persists the service account and any user-role
 * removal made for an admin who already exists.
 */
using System;
using System.Linq;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData
{
    public class HostRoleAndUserCreator
    {
        private readonly UiPathDbContext _context;
        /// <summary>
        /// Supplies the admin password and whether the admin must treat the next login as a first
        /// login. It is read only when the admin user is created.
        /// </summary>
        private readonly InitialSeedArguments _seedArguments;

        public HostRoleAndUserCreator(UiPathDbContext context, InitialSeedArguments seedArguments)
        {
            _context = context;
            _seedArguments = seedArguments;
        }

        public void Create()
        {
            // Admin role for host
            if (_context.Roles.FirstOrDefault(r => r.TenantId == null && r.Name == "Administrator") == null)
            {
                var adminRoleForHost = new Core.Model.Authorization.Roles.UiRole()
                {
                    Name = "Administrator",
                    DisplayName = "Administrator",
                    IsStatic = true,
                };
                adminRoleForHost.SetNormalizedName();
                _context.Roles.Add(adminRoleForHost);
                _context.SaveChanges();
            }

            // Admin user for host
            var adminUserForHost = _context.Users.FirstOrDefault(u => u.TenantId == null && u.UserName == "admin");
            if (adminUserForHost == null)
            {
                var adminUser = new UiUser()
                {
                    UserName = "admin",
                    Name = "System",
                    Surname = "Administrator",
                    EmailAddress = string.Empty,
                    IsEmailConfirmed = false,
                    Key = new Guid("7f36fcc2-b822-430b-ae30-5ecfbacac186"),
                    IsFirstLogin = _seedArguments.IsHostPassOneTime
                };
                // Hashing goes through the ASP.NET Core Identity PasswordHasher, so the stored
                // Password is the hash, not the plain value from the seed arguments.
                adminUser.Password = HashPassword(adminUser, _seedArguments.HostAdminPassword);
                adminUser.SetNormalizedNames();
                _context.Users.Add(adminUser);
                _context.SaveChanges();
            }
            else
            {
                // When the admin already exists, at most one of its user-role links is removed per
                // run: the first one the query returns. The removal is persisted only by the
                // SaveChanges at the end.
                var userRole = _context.UserRoles.FirstOrDefault(ur => ur.UserId == adminUserForHost.Id);
                if (userRole != null)
                    _context.UserRoles.Remove(userRole);
            }

            if(_context.Users.FirstOrDefault(u => u.TenantId == null && u.UserName == "ServiceAccount_08da82db-70b7-4") == null)
            {
                var serviceAccountForHost = new UiUser()
                {
                    UserName = "ServiceAccount_08da82db-70b7-4",
                    Name = "Service",
                    Surname = "Account",
                    EmailAddress = string.Empty,
                    IsEmailConfirmed = false,
                    IsFirstLogin = false,
                    Password = UiUser.CreateRandomPassword(),
                };

                serviceAccountForHost.SetNormalizedNames();
                _context.Users.Add(serviceAccountForHost);
            }

            // Commits the service account insert and the user-role removal, whichever of them
            // happened.
            _context.SaveChanges();
        }

        private static string HashPassword(UiUser user, string password)
        {
            var passwordHasher = new Microsoft.AspNetCore.Identity.PasswordHasher<UiUser>();
            return passwordHasher.HashPassword(user, password);
        }
    }
}
