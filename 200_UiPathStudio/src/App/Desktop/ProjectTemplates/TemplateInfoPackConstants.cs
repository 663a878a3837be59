/*
 * Gives the path inside a package where template content is kept, and a format that appends an
 * entry name below it.
 */
namespace UiPath.Studio.App.Desktop.ProjectTemplates
{
    public static class TemplateInfoPackConstants
    {
        public const string PackageContentFolder = @"contentFiles\any\any";
        public const string PackageContentFolderFormat = @"contentFiles\any\any\{0}";
    }
}
