/*
 * Reads settings with tenant overrides. When a tenant id is given, the tenant's own value replaces
 * the application value of the same name; without one, only the application values from
 * ISettingManager are used.
 */
using System.Collections.Generic;
using System.Linq;
using Abp.Configuration;
using Abp.Extensions;
using UiPath.Core.Settings;

namespace UiPath.Core.Extensions
{
    public static class SettingsManagerExtensions
    {
        public static IEnumerable<ISettingValue> GetSettings(this ISettingManager settingManager, ISettingsCollection settingsCollection, int? tenantId)
        {
            var querySettings = settingManager.GetAllSettingValues().Where(s => settingsCollection.Contains(s.Name));

            if (tenantId.HasValue)
            {
                var queryTenant = settingManager.GetAllSettingValuesForTenant(tenantId.Value);
                // Each kept setting is swapped for the tenant entry with the same name when one
                // exists. The projection is lazy and searches the tenant list once per setting
                // when it is enumerated.
                querySettings = querySettings.Select(sett =>
                {
                    var tenantSetting = queryTenant.FirstOrDefault(tSett => tSett.Name == sett.Name);
                    return tenantSetting ?? sett;
                });
            }

            return querySettings;
        }

        public static string GetSettingValue(this ISettingManager settingManager, string name, int? tenantId)
        {
            if (tenantId.HasValue)
            {
                var queryTenantSetting = settingManager.GetAllSettingValuesForTenant(tenantId.Value);
                var tenantSetting = queryTenantSetting.FirstOrDefault(s => s.Name == name);
                if (tenantSetting != null)
                    return tenantSetting.Value;

            }

            return settingManager.GetSettingValue(name);
        }

        public static T GetSettingValue<T>(this ISettingManager settingManager, string name, int? tenantId) where T : struct
        {
            // The string is converted with Abp's To<T>, so T must be a value type that To can
            // produce.
            return GetSettingValue(settingManager, name, tenantId).To<T>();
        }
    }
}
