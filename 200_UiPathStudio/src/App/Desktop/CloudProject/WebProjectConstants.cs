/*
 * Holds fixed folder and file names for web projects, including their JSON file and Main.xaml
 * entry point.
 */
namespace UiPath.Studio.App.Desktop.CloudProject
{
    public static class WebProjectConstants
    {
        public const string ProjectsFolderName = "UiPath";
        public const string WebProjectsFolderName = "StudioWebProjects";
        public const string WebProjectFileName = "WebProject.json";
        public const string WebProjectEntryPoint = "Main.xaml";
    }
}
