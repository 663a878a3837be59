/*
 * Reads the libraries-feed deployment settings. A call with no tenant always counts as using the
 * shared libraries feed without reading any setting. A tenant reads its own UseSharedFeed value.
 */
using System.Threading.Tasks;
using Abp.Configuration;
using UiPath.Orchestrator.Core.Services.Settings;

namespace UiPath.Orchestrator.Packages.Settings
{
    public static class SettingsManagerExtensions
    {
        public static async Task<bool> IsSharedLibrariesFeedAsync(this IUiSettingManager settingsManager, int? tenantId)
        {
            return !tenantId.HasValue || await settingsManager.GetSettingValueAsync<bool>("Deployment.Libraries.UseSharedFeed", tenantId);
        }

        /// <summary>
        /// No tenant id is passed, so the value comes from the setting manager's default resolution
        /// context.
        /// </summary>
        public static async Task<bool> DoesAllowPublishAsync(this IUiSettingManager settingsManager)
        {
            return await settingsManager.GetSettingValueAsync<bool>("Deployment.Libraries.AllowTenantPublish");
        }
    }
}
