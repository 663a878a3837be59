/*
 * Serves one shared Config, created with default values on the first Get; the debug and execution
 * cache flags are always off.
 */
using Newtonsoft.Json;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Services
{
    internal class ActivitiesConfigService : IConfigService
    {
        public static IConfigService Instance { get; } = new ActivitiesConfigService();

        private Models.Config _config;

        private ActivitiesConfigService() { }

        public bool IsDebugModeEnabled => false;

        public bool IsExecutionCacheEnabled => false;

        public Models.Config Get() => _config ??= new Models.Config();

        /// <summary>
        /// The JSON is not read; callers get the same shared Config that Get returns.
        /// </summary>
        public Models.Config MergeWith(string jsonConfig) => Get();

        public void Refresh() {}
    }
}
