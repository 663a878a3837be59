using System;
using System.Linq;
using System.Windows.Media;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services
{
    /// <summary>
    /// Helpers of the code editor's settings.
    /// </summary>
    internal static class CodeEditorSettingsUtils
    {
        /// <summary>
        /// True when the font ships with the application (a font file in its folder), so it is loaded
        /// from there rather than from the fonts installed on the machine.
        /// </summary>
        public static bool IsFontInstalledLocally(string fontName)
        {
            if (string.IsNullOrWhiteSpace(fontName))
            {
                return false;
            }

            try
            {
                return Fonts.GetFontFamilies(AppDomain.CurrentDomain.BaseDirectory)
                    .Any(family => family.FamilyNames.Values.Any(name => string.Equals(name, fontName, StringComparison.OrdinalIgnoreCase))
                        || (family.Source?.EndsWith("#" + fontName, StringComparison.OrdinalIgnoreCase) ?? false));
            }
            catch (Exception ex) when (ex is ArgumentException || ex is System.IO.IOException || ex is UriFormatException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
