/*
 * Folder names for package content and for a project's objects folder.
 */
namespace UiPath.Studio.ObjectBrowser
{
    public static class ObjectBrowserPackConstants
    {
        public const string PackageContentFolder = @"contentFiles\any\any";
        public const string ProjectObjectsSourceFolder = ".objects";
    }
}
