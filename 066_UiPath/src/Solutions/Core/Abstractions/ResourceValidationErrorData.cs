/*
 * Carries the kind, name and key of a resource so that a validation error can identify it. The
 * constructor sets all three, and they stay mutable.
 */
namespace UiPath.Solutions.Core.Abstractions;

public class ResourceValidationErrorData
{
    public ResourceValidationErrorData(string resourceKind, string resourceName, string resourceKey)
    {
        ResourceKind = resourceKind;
        ResourceName = resourceName;
        ResourceKey = resourceKey;
    }

    public string ResourceKind { get; set; }
    public string ResourceName { get; set; }
    public string ResourceKey { get; set; }
}
