using System.Collections.Generic;

namespace UiPath.Platform.Configuration.Abstractions;

/// <inheritdoc/>
public class ConfigurationValue : ConfigurationEntry
{
    
    /// <inheritdoc/>
    public ConfigurationValue(ConfigurationValueType type) : base(type){}

    /// <summary>
    /// Gets or sets the default value of the configuration entry.
    /// </summary>
    public string DefaultValue { get; set; }

    /// <summary>
    /// Indicates if the value must have a non-empty value.
    /// </summary>
    public bool IsMandatory { get; set; }
    
    /// <summary>
    /// If present, it defines the possible values of the property.
    /// The UI may choose to display this differently, perhaps as a dropdown instead of a regular text box.
    /// </summary>
    /// <example>
    /// Example: A property for controlling the logging level could have the following possible values: "Info", "Warning", "Error".
    /// </example>
    public IEnumerable<string> PossibleValues { get; set; }
    
}
