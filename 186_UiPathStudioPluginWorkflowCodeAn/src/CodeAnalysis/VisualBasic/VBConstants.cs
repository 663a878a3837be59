/*
 * Holds the Visual Basic keyword text for a null reference.
 */
namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.CodeAnalysis.VisualBasic;

public static class VBConstants
{
    public const string Nothing = "Nothing";
}
