using System;
using System.IO;
using UiPath.Shared;

namespace UiPath.Word.Utilities
{
    internal static class PathExtensions
    {
        private const string DefaultWordExtension = ".docx";

        public static string SanitizeWordSharePointUrl(this string path)
        {
            try
            {
                // Errors from the shared sanitizer are rewrapped so callers only have to catch
                // WordException.
                return path.SanitizeSharePointUrl(OfficeApplicationType.Word, Properties.UiPath_Word.Url_Bad_Format, Properties.UiPath_Word.SharepointHtmlPathNotSupported);
            }
            catch (Exception ex)
            {
                throw new WordException(ex.Message, ex);
            }
        }

        public static bool IsLocalWordFile(this string path)
        {
            try
            {
                return path.IsPathLocalOfficeFile();
            }
            catch (Exception ex)
            {
                throw new WordException(string.Format(Properties.UiPath_Word.PathName_BadFormatTemplate, path), ex);
            }
        }

        /// <summary>
        /// Null or empty paths come back unchanged. Local paths become absolute and get ".docx"
        /// when they have no extension, so "report" becomes the full path of "report.docx".
        /// Anything else is treated as a SharePoint URL.
        /// </summary>
        public static string GetUsablePath(this string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            if (path.IsLocalWordFile())
            {
                var fullPathWithDefaultName = Path.GetFullPath(path);
                if (!Path.HasExtension(fullPathWithDefaultName))
                {
                    fullPathWithDefaultName += DefaultWordExtension;
                }

                return fullPathWithDefaultName;
            }

            return path.SanitizeWordSharePointUrl();
        }
    }
}
