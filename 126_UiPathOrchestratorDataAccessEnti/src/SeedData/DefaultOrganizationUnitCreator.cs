using System.Linq;
using UiPath.Orchestrator.Core.Model.Authorization.Folders;
using UiPath.Orchestrator.Core.Model.Folders;
using UiPath.Orchestrator.Core.Services.Authorization.Roles;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData
{
    public class DefaultOrganizationUnitCreator
    {
        public const string DefaultFolderName = "Default";

        private readonly UiPathDbContext _context;
        private readonly int _tenantId;
        private readonly long _adminUserId;
        private readonly bool _modernRoles;

        public DefaultOrganizationUnitCreator(UiPathDbContext context, int tenantId, long adminUserId, bool modernRoles)
        {
            _context = context;
            _tenantId = tenantId;
            _adminUserId = adminUserId;
            _modernRoles = modernRoles;
        }

        /// <summary>
        /// Adds the tenant's top-level "Default" folder when it has none, and makes the admin a
        /// member of it: with modern folders as its folder administrator.
        /// </summary>
        public void Create()
        {
            var folder = _context.OrganizationUnits.FirstOrDefault(o => o.TenantId == _tenantId && o.ParentId == null && o.DisplayName == DefaultFolderName);
            if (folder == null)
            {
                folder = _context.OrganizationUnits.Add(new UiOrganizationUnit
                {
                    TenantId = _tenantId,
                    Code = "00001",
                    DisplayName = DefaultFolderName,
                    FullyQualifiedName = DefaultFolderName,
                });
                _context.SaveChanges();
            }

            if (_context.UserOrganizationUnits.Any(u => u.UserId == _adminUserId && u.OrganizationUnitId == folder.Id && !u.IsDeleted))
                return;

            int? roleId = null;
            if (_modernRoles)
            {
                roleId = _context.Roles.Where(r => r.TenantId == _tenantId && r.Name == ModernFoldersRoles.FolderAdministrator).Select(r => (int?)r.Id).FirstOrDefault();
            }
            _context.UserOrganizationUnits.Add(new UiUserOrganizationUnitRole
            {
                TenantId = _tenantId,
                UserId = _adminUserId,
                OrganizationUnitId = folder.Id,
                RoleId = roleId,
            });
            _context.SaveChanges();
        }
    }
}
