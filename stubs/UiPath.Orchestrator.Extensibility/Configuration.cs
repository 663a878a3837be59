// Stand-in for the orchestrator's plug-in contracts library: the settings a plug-in asks for.
namespace UiPath.Orchestrator.Extensibility.Configuration
{
    public enum ConfigurationValueType
    {
        String,
        Number,
        Choice,
        Boolean,
        Section,
        Secret
    }

    public abstract class ConfigurationEntry
    {
        public string Key { get; set; }

        public string DisplayName { get; set; }
    }

    public class ConfigurationValue : ConfigurationEntry
    {
        public ConfigurationValue(ConfigurationValueType valueType)
        {
            ValueType = valueType;
        }

        public ConfigurationValueType ValueType { get; }
    }
}
