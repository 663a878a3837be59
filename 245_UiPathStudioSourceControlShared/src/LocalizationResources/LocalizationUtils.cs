/*
 * Builds localized update-path questions: the path's kind (the TheDirectory or TheFile resource)
 * and its full name fill the reason format, and that reason fills the question format.
 */
using System.IO.Abstractions;

namespace UiPath.Studio.SourceControl.Shared.LocalizationResources
{
    internal static class LocalizationUtils
    {
        internal static string FormatUpdatePathQuestion(FileSystemInfoBase path, string questionFormat, string reasonFormat)
        {
            var (pathType, fullPath) = GetPathTypeFriendlyName(path);
            var reason = string.Format(reasonFormat, pathType, fullPath);
            return string.Format(questionFormat, reason);
        }

        /// <summary>
        /// Anything that is not a DirectoryInfoBase, including a file, is described with the
        /// TheFile resource.
        /// </summary>
        internal static (string pathType, string fullPath) GetPathTypeFriendlyName(FileSystemInfoBase path)
        {
            if (path is DirectoryInfoBase directoryInfo)
            {
                return (Resources.TheDirectory, directoryInfo.FullName);
            }

            return (Resources.TheFile, path.FullName);
        }
    }
}
