namespace UiPath.Platform.Configuration.Abstractions;

/// <summary>
/// The kind of a setting, which decides the control the UI shows. Only Section matches
/// ConfigurationSection; the other kinds describe a ConfigurationValue, and Choice expects
/// PossibleValues to be filled.
/// </summary>
public enum ConfigurationValueType
{
    /// <summary>
    /// A generic property that consumers are allowed to alter.
    /// </summary>
    String,
    
    /// <summary>
    /// Represents a numeric value. UI depends.
    /// </summary>
    Number,
    
    /// <summary>
    /// Represents a value with predefined items the user may select.
    /// It is recommended the UI to provide this as a combo box or a similar component.
    /// Please provide the details in ConfigurationValue.PossibleValues.
    /// </summary>
    Choice,
    
    /// <summary>
    /// Represents a check box.
    /// </summary>
    Boolean,
    
    /// <summary>
    /// A characteristic that forces the UI to organize the dependent properties in a section.
    /// </summary>
    Section,
    
    /// <summary>
    /// Properties that may include secrets, such as passwords. The server should take steps to
    /// avoid leaking these when the configuration is retrieved.
    /// </summary>
    Secret,
}
