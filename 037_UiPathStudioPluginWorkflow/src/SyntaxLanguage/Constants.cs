/*
 * Names the keyword text "Nothing" as a shared string constant.
 */
namespace UiPath.Studio.Plugin.Workflow.SyntaxLanguage
{
    public static class Constants
    {
        public const string Nothing = "Nothing";
    }
}
