/*
 * Describes the editable execution settings as a list of definitions, each with a key, label,
 * value type, default and allowed values. A configuration is built for a scope. For the robot
 * scope, defaults are replaced by the tenant's saved global settings where present, so a robot
 * starts from the tenant's values.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Core.Settings
{
    public class ExecutionSettingsConfiguration
    {
        public ExecutionSettingsConfigScope Scope { get; set; }
        public IEnumerable<ExecutionSettingDefinition> Configuration { get; set; }

        /// <summary>
        /// Configuration is a new list on every construction, so overwriting DefaultValue here
        /// affects no other instance. Example: scope Robot with saved {TracingLevel: "Error"} gives
        /// TracingLevel a default of "Error", while other keys keep their built-in defaults. A
        /// saved null value sets the default to null. Key lookup follows the saved dictionary's
        /// comparer.
        /// </summary>
        public ExecutionSettingsConfiguration(ExecutionSettingsConfigScope scope, Dictionary<string, object> savedGlobalSettings)
        {
            Scope = scope;

            Configuration = GetInitialConfiguration();

            //if it's for robot, full with defaults from tenant
            if (scope == ExecutionSettingsConfigScope.Robot && savedGlobalSettings != null)
            {
                foreach (var definition in Configuration)
                {
                    if (savedGlobalSettings.ContainsKey(definition.Key))
                    {
                        definition.DefaultValue = savedGlobalSettings[definition.Key]?.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Returns five definitions in a fixed order. The three resolution entries default to "0".
        /// </summary>
        private static IEnumerable<ExecutionSettingDefinition> GetInitialConfiguration()
        {
            List<ExecutionSettingDefinition> result = new List<ExecutionSettingDefinition>();

            result.Add(new ExecutionSettingDefinition
            {
                Key = "TracingLevel",
                DisplayName = "Logging Level",
                ValueType = "MultipleChoice",
                DefaultValue = "Information",
                PossibleValues = new[] { "Verbose", "Trace", "Information", "Warning", "Error", "Critical", "Off" }
            });

            result.Add(new ExecutionSettingDefinition
            {
                Key = "LoginToConsole",
                DisplayName = "Login To Console",
                ValueType = "Boolean",
                DefaultValue = "false",
            });

            result.Add(new ExecutionSettingDefinition
            {
                Key = "ResolutionWidth",
                DisplayName = "Resolution Width",
                ValueType = "Integer",
                DefaultValue = "0"
            });

            result.Add(new ExecutionSettingDefinition
            {
                Key = "ResolutionHeight",
                DisplayName = "Resolution Height",
                ValueType = "Integer",
                DefaultValue = "0"
            });

            result.Add(new ExecutionSettingDefinition
            {
                Key = "ResolutionDepth",
                DisplayName = "Resolution Depth",
                ValueType = "Integer",
                DefaultValue = "0"
            });

            return result;
        }
    }

    /// <summary>
    /// One editable setting. DefaultValue is stored as text whatever ValueType says, and
    /// PossibleValues is set only on the multiple-choice entry.
    /// </summary>
    public class ExecutionSettingDefinition
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public string ValueType { get; set; }
        public string DefaultValue { get; set; }
        public IEnumerable<string> PossibleValues { get; set; }
    }
}
