using System.Collections.Generic;
using Abp.Configuration;
using Abp.Dependency;
using UiPath.Core.Settings;

namespace UiPath.Core.Services.Settings
{
    /// <summary>
    /// Setting lookups with an explicit tenant id.
    /// </summary>
    public interface IUiSettingManager : ISettingManager
    {
        IEnumerable<ISettingValue> GetSettings(ISettingsCollection settingsCollection, int? tenantId);
        
        string GetSettingValue(string name, int? tenantId);

        /// <summary>
        /// Gets the value of the setting.
        /// </summary>
        /// <typeparam name="T">Type of the setting</typeparam>
        /// <param name="name">Name of the setting</param>
        /// <returns>Value of the setting</returns>
        T GetSettingValue<T>(string name, int? tenantId) where T : struct;
    }
}
