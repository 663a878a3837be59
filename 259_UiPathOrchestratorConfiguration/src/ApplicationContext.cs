/*
 * Derives the application root folder and keeps the data masking flag in process-wide AppContext
 * switches. GetBaseDirectory cuts AppContext.BaseDirectory at the last "src" or "test" folder
 * segment, and returns it unchanged when neither is present. SetSwitches computes the flag for the
 * "Default" connection and stores it under the switch "Default:DataMasking.Enabled".
 * DataMaskingEnabled reads that switch back by connection name, so it returns false until
 * SetSwitches has run.
 */
using System;
using System.IO;
using System.Linq;

namespace UiPath.Orchestrator.Configuration
{
    public static class ApplicationContext
    {
        /// <summary>
        /// Each entry is wrapped in separators, such as "/src/" on Unix, so that only whole folder
        /// names match and names like "resources" do not.
        /// </summary>
        private static readonly string[] _folders = new[] { "src", "test" }.Select(f => $"{Path.DirectorySeparatorChar}{f}{Path.DirectorySeparatorChar}").ToArray();

        public static string GetBaseDirectory()
        {
            var AppContextBaseDirectory = AppContext.BaseDirectory;
            // Folders are tried in order, and the first one found wins: "/x/test/y/src/bin/" gives
            // "/x/test/y" because "src" is checked before "test".
            foreach (var folder in _folders)
            {
                // The match is case-insensitive and takes the last occurrence, so
                // "/app/src/a/src/bin/" gives "/app/src/a".
                var index = AppContextBaseDirectory.LastIndexOf(folder, StringComparison.InvariantCultureIgnoreCase);
                if (index != -1) return AppContextBaseDirectory.Substring(0, index);
            }
            return AppContextBaseDirectory;
        }
            

        public static void SetSwitches(
            ISettingsProvider settingsProvider,
            IDatabaseFeaturesFactory databaseFeaturesFactory)
        {
            SetDatabaseFeatures(settingsProvider, databaseFeaturesFactory, "Default");
        }

        public static bool DataMaskingEnabled(string connectionName)
        {
            // Builds the same "name:DataMasking.Enabled" key that SetDatabaseFeatures writes; for
            // example, "Default" becomes "Default:DataMasking.Enabled".
            var switchName = GetSwitchName(connectionName, "DataMasking.Enabled");
            return GetSwitch(switchName);
        }

        private static string GetSwitchName(string prefix, string settingName)
            => $"{prefix}:{settingName}";
        
        private static bool GetSwitch(string switchName)
        {
            // A switch that was never set counts as disabled.
            return AppContext.TryGetSwitch(switchName, out var isEnabled)
                   && isEnabled;
        }
        
        private static void SetDatabaseFeatures(
            ISettingsProvider settingsProvider,
            IDatabaseFeaturesFactory databaseFeaturesFactory,
            string connectionName)
        {
            var dataMaskingEnabled = settingsProvider.GetBool("DataMasking.Enabled");

            // The setting alone is not enough, because the database must also report support; a
            // null features object from the factory also leaves masking off.
            if (dataMaskingEnabled)
                dataMaskingEnabled = databaseFeaturesFactory.Create(connectionName)?.DataMaskingSupported() == true;

            AppContext.SetSwitch(
                GetSwitchName(connectionName, "DataMasking.Enabled"),
                dataMaskingEnabled);
        }
    }
}
