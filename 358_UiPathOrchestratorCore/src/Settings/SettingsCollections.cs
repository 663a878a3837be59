using System.Collections.Generic;

namespace UiPath.Orchestrator.Core.Settings
{
    public static class SettingsCollections
    {
        /// <summary>
        /// Application settings that a tenant may set under its own name: the application
        /// setting's name, then the tenant setting's. No such pair is named in this version's
        /// sources; entries come with the parts that name them.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> TenantAndApplicationSettings = new Dictionary<string, string>();

        /// <summary>
        /// Settings that only the application (host) keeps; entries come with the parts that name
        /// them.
        /// </summary>
        public static readonly IReadOnlyCollection<string> ApplicationSettings = new List<string>();
    }
}
