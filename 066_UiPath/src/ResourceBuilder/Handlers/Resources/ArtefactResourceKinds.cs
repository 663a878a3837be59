/*
 * Artefact resource kind strings; comparisons against these values depend on exact casing.
 */
namespace UiPath.ResourceBuilder.Handlers.Resources;

internal static class ArtefactResourceKinds
{
    public const string App = "app";
    public const string AppVersion = "appVersion";
    public const string Package = "package";
    public const string Process = "process";
}
