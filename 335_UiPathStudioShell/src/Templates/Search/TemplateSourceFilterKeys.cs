/*
 * Names the four template source filters. All builds a new array on each read, so changing one
 * returned array leaves later ones untouched.
 */
namespace UiPath.Studio.Shell.Templates.Search
{
    public static class TemplateSourceFilterKeys
    {
        public const string Bundled = "Bundled";
        public const string Local = "Local";
        public const string Official = "Official";
        public const string Orchestrator = "Orchestrator";

        public static string[] All => new[] { Bundled, Local, Official, Orchestrator };
    }
}
