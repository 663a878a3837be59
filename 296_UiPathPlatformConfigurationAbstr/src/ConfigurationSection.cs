using System.Collections.Generic;

namespace UiPath.Platform.Configuration.Abstractions;

/// <inheritdoc/>
public class ConfigurationSection : ConfigurationEntry
{
    /// <inheritdoc/>
    public ConfigurationSection() : base(ConfigurationValueType.Section){}
    
    /// <summary>
    /// Gets or sets the collection of <see cref="ConfigurationEntry"/> instances.
    /// Use this property to provide the descriptors in one place and organize the configurable properties in the UI.
    /// </summary>
    public IEnumerable<ConfigurationEntry> Configurations { get; set; }

}
