using System.Linq;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData
{
    public class SeedHelper
    {
        public const string ClassicFoldersSettingName = "Features.ClassicFolders.Enabled";

        private readonly UiPathDbContext _context;
        private readonly ISettingsProvider _settingsProvider;

        public SeedHelper(UiPathDbContext context, ISettingsProvider settingsProvider)
        {
            _context = context;
            _settingsProvider = settingsProvider;
        }

        /// <summary>
        /// The tenant's own setting, else the application's stored one, else the configuration's;
        /// off when none is set.
        /// </summary>
        public bool ClassicFoldersEnabled(int tenantId)
        {
            var value = _context.Settings
                .Where(s => s.Name == ClassicFoldersSettingName && s.UserId == null && (s.TenantId == tenantId || s.TenantId == null))
                .OrderByDescending(s => s.TenantId)
                .Select(s => s.Value)
                .FirstOrDefault();
            return value != null
                ? bool.TryParse(value, out var enabled) && enabled
                : _settingsProvider.GetBool(ClassicFoldersSettingName, false);
        }
    }
}
