namespace UiPath.ResourceBuilder.Handlers.Resources;

/// <summary>
/// One submitted value of a resource's configuration: the spec property it sets and its value.
/// </summary>
public class ConfigurationProperty
{
    public string Property { get; set; }

    public object ConfiguredValue { get; set; }
}
