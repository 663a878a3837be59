/*
 * Normalises and checks document paths, telling local files apart from web addresses. It turns
 * failures from the shared helpers into WordException or ArgumentException with messages meant for
 * the caller. GetUsablePath is the step used before opening: a local path becomes absolute with a
 * default extension, and anything else goes through SharePoint URL cleanup.
 */
using System;
using System.IO;
using UiPath.Shared;

namespace UiPath.Word.Utilities
{
    internal static class PathExtensions
    {
        private const string DefaultWordExtension = ".docx";

        /// <summary>
        /// Any failure in the shared sanitizer is rethrown as WordException with the same message
        /// and the original exception inside.
        /// </summary>
        public static string SanitizeWordSharePointUrl(this string path)
        {
            try
            {
                return path.SanitizeSharePointUrl(OfficeApplicationType.Word, Properties.UiPath_Word.Url_Bad_Format, Properties.UiPath_Word.SharepointHtmlPathNotSupported);
            }
            catch (Exception ex)
            {
                throw new WordException(ex.Message, ex);
            }
        }

        /// <summary>
        /// A path that cannot be classified is reported with the path itself placed in the message.
        /// </summary>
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
        /// A path with text and none of the characters that paths may not hold on this system.
        /// </summary>
        public static bool IsPathValid(this string path)
            => !string.IsNullOrWhiteSpace(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0;

        /// <summary>
        /// The absolute form of a local path whose folder exists; each failure throws with the
        /// caller's message.
        /// </summary>
        public static string GetValidAbsolutePath(this string path, string emptyPathMessage, string folderDoesNotExistMessage, string invalidPathMessage)
        {
            // This check runs first, so whitespace-only input gets the empty-path message rather
            // than the invalid-path one.
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException(emptyPathMessage);
            }
            if (!path.IsPathValid())
            {
                throw new ArgumentException(invalidPathMessage);
            }

            string fullPath;
            try
            {
                fullPath = Path.GetFullPath(path);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                // Only the exception types that GetFullPath raises for malformed or overlong paths
                // become the invalid-path message; any other exception propagates unchanged.
                throw new ArgumentException(invalidPathMessage, ex);
            }

            var folder = Path.GetDirectoryName(fullPath);
            // A path at a drive root has no directory name, so the existence check is skipped for
            // it.
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException(folderDoesNotExistMessage);
            }
            return fullPath;
        }

        /// <summary>
        /// Hands a local file to <paramref name="localPath"/> and anything else (a web address) to
        /// <paramref name="webPath"/>.
        /// </summary>
        public static string GetValidPath(this string path, Func<string> localPath, Func<string> webPath)
            => path.IsLocalWordFile() ? localPath() : webPath();

        public static string GetUsablePath(this string path)
        {
            // Null and empty values are returned unchanged instead of being classified as local or
            // web.
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            if (path.IsLocalWordFile())
            {
                var fullPathWithDefaultName = Path.GetFullPath(path);
                // A path with no extension gets .docx, so "report" resolves against the current
                // folder to "<current folder>\report.docx", while "notes.txt" keeps its own
                // extension.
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
