using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Attributes;

/// <summary>
/// Designates the properties that store their value in the Orchestrator SemanticSettings entity.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
internal class ServerConfigAttribute : Attribute
{
    /// <summary>
    /// Key selects which server configuration entry backs the annotated property.
    /// </summary>
    public ServerConfigAttribute(ServerConfigurationKey key)
    {
        Key = key;
    }

    public ServerConfigurationKey Key { get; }
}
