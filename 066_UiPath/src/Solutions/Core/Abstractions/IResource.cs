/*
 * Shared identity of a resource: key, API version, kind and type.
 */
namespace UiPath.Solutions.Core.Abstractions;

public interface IResource
{
    string Key { get; set; }
    string ApiVersion { get; set; }
    string Kind { get; set; }
    string Type { get; set; }
}
