/*
 * Named dictionary types for resource overwrites. ResourceOverwritesDict copies each entry of a
 * given dictionary with the default key comparer. The property objects themselves are shared, not
 * cloned.
 */
namespace UiPath.Orchestrator.Core.Model.Bindings;

public class ResourceOverwriteProperties : Dictionary<string, string>
{
}

public class ResourceOverwritesDict : Dictionary<string, ResourceOverwriteProperties>
{
    public ResourceOverwritesDict(Dictionary<string, ResourceOverwriteProperties> overwrites)
    {
        foreach ((string key, ResourceOverwriteProperties value) in overwrites)
        {
            Add(key, value);
        }
    }
}
