/*
 * Spec property names used as keys, written in camel case.
 */
namespace UiPath.ResourceBuilder.Handlers.Resources;

internal static class SpecProperties
{
    public const string CodeBehindProcess = "codeBehindProcess";
    public const string AppVersionRef = "appVersionRef";
}
