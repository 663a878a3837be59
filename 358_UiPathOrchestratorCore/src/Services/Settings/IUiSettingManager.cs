using System.Threading.Tasks;
using Abp.Configuration;

namespace UiPath.Orchestrator.Core.Services.Settings
{
    /// <summary>
    /// Setting manager that also reads a setting for a given tenant.
    /// </summary>
    public interface IUiSettingManager : ISettingManager
    {
        /// <summary>
        /// The tenant's value of the setting (the application's when the tenant is null); with
        /// fallbackToDefault, the setting's default when no value is stored.
        /// </summary>
        Task<string> GetSettingValueAsync(string name, int? tenantId, bool fallbackToDefault);

        /// <summary>
        /// The synchronous form of <see cref="GetSettingValueAsync(string, int?, bool)"/>.
        /// </summary>
        string GetSettingValue(string name, int? tenantId, bool fallbackToDefault);

        /// <summary>
        /// The tenant's value of the setting (or its fallback), converted to the type.
        /// </summary>
        Task<T> GetSettingValueAsync<T>(string name, int? tenantId) where T : struct;
    }
}
