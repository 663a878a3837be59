/*
 * Holds the settings for opening a presentation. The extensions decide which path applies: the
 * options are valid with a file path or with template use turned on and a template path set.
 */
using UiPath.Presentations.Extensions;

namespace UiPath.Presentations.PresentationFile
{
    internal class SimplePresentationFileOptions
    {
        public string? FilePath { get; set; }

        public string? Password { get; set; }

        public string? EditPassword { get; set; }

        public bool IsSharedFile { get; set; }

        public bool UseTemplateFile { get; set; }

        public string? TemplatePath { get; set; }
    }

    internal static class SimplePresentationFileOptionsExtensions
    {
        public static bool AreValid(this SimplePresentationFileOptions options)
        {
            return options.FilePath is not null || options.HaveValidTemplateOptions();
        }

        public static bool HaveValidTemplateOptions(this SimplePresentationFileOptions options)
        {
            // Both conditions are required, so a template path alone is ignored unless
            // UseTemplateFile is true.
            return options.UseTemplateFile && options.TemplatePath is not null;
        }

        public static bool PointsToExistingLocalFile(this string? path)
        {
            // Null or empty is false; relative paths are resolved against the current directory by
            // GetFullPath.
            if (string.IsNullOrEmpty(path)) return false;

            return path.IsLocalPowerPointFile() && File.Exists(Path.GetFullPath(path));
        }
    }
}
