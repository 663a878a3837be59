/*
 * Extends the ABP SettingManager with lookups in which a tenant's own value overrides the
 * application-wide value of the same name.
 */
using Abp.Configuration;
using System.Collections.Generic;
using System.Linq;
using UiPath.Core.Settings;
using Abp.Extensions;
using Abp.Runtime.Caching;

namespace UiPath.Core.Services.Settings
{
	public class UiSettingManager : SettingManager, IUiSettingManager
	{
		public IEnumerable<ISettingValue> GetSettings(ISettingsCollection settingsCollection, int? tenantId)
		{
			// Only settings whose names are in the given collection are kept.
			var settings = this.GetAllSettingValues().Where(s => settingsCollection.Contains(s.Name));

			if (tenantId.HasValue)
			{
				var queryTenant = this.GetAllSettingValuesForTenant(tenantId.Value);

				// Each application value is swapped for the tenant value with the same name, if
				// one exists; settings the tenant has that are not in the filtered application
				// list are not added.
				settings = settings.Select(sett =>
				{
					var tenantSetting = queryTenant.FirstOrDefault(tSett => tSett.Name == sett.Name);
					return tenantSetting ?? sett;
				});
			}

			return settings;
		}

		public string GetSettingValue(string name, int? tenantId)
		{
			if (tenantId.HasValue)
			{
				var tenantSetting = this.GetAllSettingValuesForTenant(tenantId.Value).FirstOrDefault(s => s.Name == name);
				if (tenantSetting != null)
				{
					return tenantSetting.Value;
				}
			}

			// Falls back to the base lookup when no tenant is given or the tenant has no value of
			// its own.
			return this.GetSettingValue(name);
		}

		public T GetSettingValue<T>(string name, int? tenantId)
			where T : struct
		{
			// The tenant-aware string is converted with To<T>; for example, "true" with T = bool
			// gives true.
			return GetSettingValue(name, tenantId).To<T>();
		}

		public UiSettingManager(ISettingDefinitionManager settingDefinitionManager, ICacheManager cacheManager) : base(settingDefinitionManager, cacheManager)
		{
		}
	}
}
