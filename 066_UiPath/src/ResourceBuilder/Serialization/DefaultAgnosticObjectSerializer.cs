namespace UiPath.ResourceBuilder.Serialization;

/// <summary>
/// Default no-op implementation of IAgnosticObjectSerializer that returns objects unchanged.
/// </summary>
public class DefaultAgnosticObjectSerializer : IAgnosticObjectSerializer
{
    /// <inheritdoc />
    public T MakeAgnostic<T>(T obj)
    {
        // Default behavior: return object unchanged
        return obj;
    }
}
