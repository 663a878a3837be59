using System.Linq;
using Abp.Configuration;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData
{
    public class DefaultSettingsCreator
    {
        private readonly UiPathDbContext _context;
        private readonly ISettingsProvider _settingsProvider;

        public DefaultSettingsCreator(UiPathDbContext context, ISettingsProvider settingsProvider)
        {
            _context = context;
            _settingsProvider = settingsProvider;
        }

        /// <summary>
        /// Records the folder mode the tenant was seeded with, unless the tenant already has it, so
        /// a later seed keeps the same roles.
        /// </summary>
        public void CreateTenantSettings(int tenantId, bool modernRoles)
        {
            AddSettingIfMissing(tenantId, SeedHelper.ClassicFoldersSettingName, modernRoles ? "false" : "true");
            _context.SaveChanges();
        }

        private void AddSettingIfMissing(int tenantId, string name, string value)
        {
            if (!_context.Settings.Any(s => s.TenantId == tenantId && s.UserId == null && s.Name == name))
                _context.Settings.Add(new Setting(tenantId, null, name, value));
        }
    }
}
