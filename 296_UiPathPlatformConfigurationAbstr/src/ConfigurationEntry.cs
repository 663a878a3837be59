namespace UiPath.Platform.Configuration.Abstractions;

/// <summary>
/// Base descriptor for one setting. The constructor is protected, so entries are created only
/// through derived types such as ConfigurationSection or ConfigurationValue.
/// </summary>
public class ConfigurationEntry
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationEntry"/> class.
    /// </summary>
    /// <param name="valueType">Represents the type of the configuration value.</param>
    protected ConfigurationEntry(ConfigurationValueType valueType)
    {
        // ValueType is fixed here by each derived constructor, but its setter stays public, so a
        // caller can later give it a kind that does not match the instance's class.
        ValueType = valueType;
    }

    /// <summary>
    /// Gets or sets the unique key that identifies the configuration entry.
    /// </summary>
    /// <example>
    /// Example: Orchestrator:BaseURI
    /// </example>
    public string Key { get; set; }

    /// <summary>
    /// Gets or sets the display name that is shown to the user.
    /// </summary>
    /// <example>
    /// Example: Orchestrator base URI
    /// </example>
    public string DisplayName { get; set; }
    
    /// <summary>
    /// Gets or sets the configuration value type. The value of this property affects the UI, as the
    /// UI will provide the most suitable component that allows the user to interact with the property.
    /// </summary>
    public ConfigurationValueType ValueType { get; set; }
}
