/*
 * Describes an event trigger binding and collects trigger-creation parameters from its child
 * resources that carry property metadata.
 */
namespace UiPath.Solutions.Core.Abstractions.Bindings;

public sealed class EventTriggerMetadata : BaseMetadata
{
    public string? Connector { get; set; }
    public string? Operation { get; set; }
    public string? ObjectName { get; set; }
    public string? FilterExpression { get; set; }
    public bool TryGetTriggerParameters(out Dictionary<string, string> parameters)
    {
        parameters = new();

        foreach (var child in ChildResources.Where(x => x.Metadata is not null))
        {
            if (child.Metadata is PropertyMetadata propertyMetadata)
            {
                foreach (var parameterName in propertyMetadata.GetTriggerCreateParameterNames())
                {
                    // Each named parameter takes the child's dynamic default value, or empty when
                    // the value is absent. A name repeated across children keeps the last child's
                    // value.
                    parameters[parameterName] = child.DynamicValues.GetValueOrDefault(parameterName)?.DefaultValue ?? string.Empty;
                }
            }
        }

        // False when no child declared any parameter.
        return parameters.Count > 0;
    }

    public List<BindingsResource<BaseMetadata>> ChildResources { get; } = new();
}
