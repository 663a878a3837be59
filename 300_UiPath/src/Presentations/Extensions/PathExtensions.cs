/*
 * Turns a presentation path into one PowerPoint can open. Local paths become absolute and get a
 * default extension when they have none, and other paths go through SharePoint URL sanitizing. A
 * failure in either check is raised as a PowerPointException that names the path.
 */
using System;
using System.IO;
using UiPath.Presentations.Properties;
using UiPath.Shared;

namespace UiPath.Presentations.Extensions
{
    internal static class PathExtensions
    {
        /// <summary>
        /// Converts a regular URL into a URL pointing to a file located in a SharePoint directory.
        /// </summary>
        public static string SanitizePowerPointSharePointUrl(this string path)
        {
            try
            {
                return path.SanitizeSharePointUrl(OfficeApplicationType.PowerPoint, UiPath_Presentations.Url_Bad_Format, UiPath_Presentations.SharepointHtmlPathNotSupported);
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, unlike
                // IsLocalPowerPointFile, which drops it.
                throw new PowerPointException(string.Format(UiPath_Presentations.PathName_BadFormatTemplate, path), ex);
            }
        }

        public static bool IsLocalPowerPointFile(this string path)
        {
            try
            {
                return SharePointPathExtensions.IsPathLocalOfficeFile(path);
            }
            catch
            {
                throw new PowerPointException(string.Format(UiPath_Presentations.PathName_BadFormatTemplate, path));
            }
        }

        public static string GetUsablePath(this string path)
        {
            // Null or empty input is returned unchanged, before the local-file check runs on it.
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            if (path.IsLocalPowerPointFile())
            {
                var fullPath = Path.GetFullPath(path);
                // The default extension is added only when the full path has none, e.g. "deck"
                // becomes its full path plus the default extension, while "deck.ppt" is kept as
                // is.
                if (!Path.HasExtension(fullPath))
                {
                    fullPath += PowerPointConstants.DefaultPowerPointExtension;
                }
                return fullPath;
            }
            else
            {
                return path.SanitizePowerPointSharePointUrl();
            }
        }
    }
}
