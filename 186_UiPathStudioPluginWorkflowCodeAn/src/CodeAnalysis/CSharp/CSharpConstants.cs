/*
 * Holds the C# keyword text for a null literal.
 */
namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.CodeAnalysis.CSharp;

public static class CSharpConstants
{
    public const string Null = "null";
}
