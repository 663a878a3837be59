/*
 * Builds anonymized file identifiers for performance entries by hashing the project id, the
 * factory id and the file path relative to the project directory. It can also append the file size
 * in KB. Any exception is traced and yields an empty string.
 */
using System;
using System.IO.Abstractions;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Analytics;

namespace UiPath.Studio
{
    public static class PerformanceLogHelpers
    {
        public static string GetFileId(string fileName, string projectId, string projectDirectory, string factoryId)
        {
            try
            {
                var hashValue =
                    projectId + Environment.NewLine +
                    factoryId + Environment.NewLine +
                    (!string.IsNullOrEmpty(fileName)
                        ? fileName.Substring(Math.Min(fileName.Length, projectDirectory?.Length ?? 0))
                        : "");
                return "ID: " + AnalyticsHelpers.AnonymizeString(hashValue);
            }
            catch (Exception e)
            {
                ExceptionMethods.Trace(e, "GetFileId");
                return string.Empty;
            }
        }

        public static string GetFileDetails(string fileName, string projectId, string projectDirectory, string factoryId, IFileSystem fileSystem)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName)) return string.Empty;
                var fileId = GetFileId(fileName, projectId, projectDirectory, factoryId);
                // Shifting right by 10 divides by 1024 and rounds down, so a 3000-byte file
                // reports 2 KB.
                return $"{fileId}; KB: {fileSystem.FileInfo.New(fileName).Length >> 10}";
            }
            catch (Exception e)
            {
                ExceptionMethods.Trace(e, "GetFileDetails");
                return string.Empty;
            }
        }
    }
}
