/*
 * Enabled defaults to true, so the builder is registered unless switched off.
 */
namespace UiPath.ResourceBuilder.Config;

public class ResourceBuilderOptions
{
    public bool Enabled { get; set; } = true;
}
