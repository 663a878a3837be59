/*
 * Holds the kind string used to mark file resources.
 */
namespace UiPath.Solutions.Core.Abstractions;

public static class ResourceKinds
{
    public const string File = "file";
}
