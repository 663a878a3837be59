using System.Linq;
using UiPath.Orchestrator.Core.Model.Authorization.Roles;
using UiPath.Orchestrator.Core.Services.Authorization.Roles;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData
{
    public class RolesCreator
    {
        private readonly UiPathDbContext _context;
        private readonly int _tenantId;
        private readonly bool _modernRoles;
        private readonly bool _isStatic;

        public RolesCreator(UiPathDbContext context, int tenantId, bool modernRoles, bool isStatic)
        {
            _context = context;
            _tenantId = tenantId;
            _modernRoles = modernRoles;
            _isStatic = isStatic;
        }

        /// <summary>
        /// Adds the tenant's missing default roles: with modern folders the administrator, the
        /// tenant roles and the folder roles; with classic folders the administrator and the robot.
        /// </summary>
        public void CreateDefaultRoles()
        {
            var names = _modernRoles
                ? new[] { StaticRoleNames.Tenants.Admin }.Concat(ModernFoldersRoles.TenantRoles).Concat(ModernFoldersRoles.FolderRoles)
                : new[] { StaticRoleNames.Tenants.Admin, StaticRoleNames.Tenants.Robot };

            foreach (var name in names)
            {
                var role = _context.Roles.FirstOrDefault(r => r.TenantId == _tenantId && r.Name == name);
                if (role == null)
                {
                    role = _context.Roles.Add(new UiRole(_tenantId, name, name));
                }
                role.IsStatic |= _isStatic;
            }
            _context.SaveChanges();
        }
    }
}
