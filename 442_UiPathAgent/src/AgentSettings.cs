/*
 * Holds the agent's persisted user settings, backed by Settings.Default. The static constructor
 * redirects every setting to UserSettingsProvider, so all reads and writes go to its XML file.
 * Each Save method assigns one value and saves at once. Global hot keys are kept as one indented
 * JSON string and turned back into GlobalHotKey objects on each read. ConnectionEntry pairs an
 * Orchestrator URL with a machine key.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Newtonsoft.Json;
using UiPath.Agent.Properties;
using UiPath.Agent.Services;
using UiPath.Shared;

namespace UiPath.Agent
{
    public class ConnectionEntry
    {
        public string OrchestratorUrl { get; }
        public string MachineKey { get; }

        public ConnectionEntry(string orchestratorUrl, string machineKey)
        {
            OrchestratorUrl = orchestratorUrl.Trim('/');
            MachineKey = machineKey;
        }

        public override string ToString()
        {
            return OrchestratorUrl;
        }
    }

    public static class AgentSettings
    {
        public static string Version { get; } = "20" + typeof(AgentSettings).Assembly.GetName().Version.ToString(3);

        public static string MainWindowPlacement => Settings.Default.MainWindowPlacement;
        public static bool KeepInTaskbar => Settings.Default.KeepInTaskbar;
        public static string ConnectionHistory => Settings.Default.ConnectionHistory;
        public static string VisualTheme => Settings.Default.VisualTheme;
        private static string GlobalHotKeys => Settings.Default.GlobalHotKeys;

        /// <summary>
        /// Runs before the first member access. After the loop, no setting uses the default
        /// provider.
        /// </summary>
        static AgentSettings()
        {
            var provider = new UserSettingsProvider();
            Settings.Default.Providers.Add(provider);

            foreach (SettingsProperty setting in Settings.Default.Properties)
            {
                setting.Provider = provider;
            }
        }

        public static void SaveWindowPlacement(string windowPlacement)
        {
            Settings.Default.MainWindowPlacement = windowPlacement;
            Settings.Default.Save();
        }

        public static void SaveKeepInTaskbar(bool keepInTaskbar)
        {
            Settings.Default.KeepInTaskbar = keepInTaskbar;
            Settings.Default.Save();
        }

        public static void SaveConnectionHistory(string connectionHistory)
        {
            Settings.Default.ConnectionHistory = connectionHistory;
            Settings.Default.Save();
        }

        public static void SaveVisualTheme(string theme)
        {
            Settings.Default.VisualTheme = theme;
            Settings.Default.Save();
        }

        public static void SaveHotKeys(IReadOnlyCollection<GlobalHotKey> hotKeys)
        {
            var json = JsonConvert.SerializeObject(hotKeys, Formatting.Indented);
            Settings.Default.GlobalHotKeys = json;
            Settings.Default.Save();
        }

        public static IReadOnlyCollection<GlobalHotKey> GetGlobalHotKeys()
        {
            // An empty list replaces a null result, so callers never get null here.
            return JsonConvert.DeserializeObject<List<GlobalHotKey>>(GlobalHotKeys) ?? new List<GlobalHotKey>();
        }

        public static GlobalHotKey GetGlobalHotKey(string name)
        {
            // Returns the first hot key with a matching Name. If none matches, it returns one
            // built by CreateEmpty for that name.
            return GetGlobalHotKeys().FirstOrDefault(key => key.Name == name) ?? GlobalHotKey.CreateEmpty(name);
        }
    }
}
