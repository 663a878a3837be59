/*
 * Holds a read-only copy of a file definition's name, kind and URL, plus a service name derived
 * from the given API version through Utils.GetNamespace.
 */
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Helpers;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public class ResourceFileInfo
{
    public ResourceFileInfo(string apiVersion, FileDefinition fileDefinition)
    {
        ServiceName = Utils.GetNamespace(apiVersion);
        Name = fileDefinition.Name;
        Kind = fileDefinition.Kind;
        Url = fileDefinition.Url;
    }

    public string ServiceName { get; }
    public string Name { get; }
    public string Kind { get; }
    public string Url { get; }
}
