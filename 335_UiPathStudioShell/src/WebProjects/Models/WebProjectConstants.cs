namespace UiPath.Studio.Shell.WebProjects.Models
{
    public static class WebProjectConstants
    {
        /// <summary>
        /// Project folder name.
        /// </summary>
        public const string ProjectsFolderName = "UiPath";

        /// <summary>
        /// Web Project Folder name.
        /// </summary>
        public const string WebProjectsFolderName = "StudioWebProjects";

        /// <summary>
        /// Web Project File name.
        /// </summary>
        public const string WebProjectFileName = "WebProject.json";

        /// <summary>
        /// WebProject EntryPoint. 
        /// </summary>
        public const string WebProjectEntryPoint = "Main.xaml";
    }
}
