/*
 * Treats a file-system entry as ignorable exactly when its attributes include Hidden, whatever
 * other flags it has.
 */
using System.IO;
using System.IO.Abstractions;

namespace UiPath.Studio.SourceControl.Shared.Services.Core
{
    public static class UnversionFilesCommon
    {
        public static bool ShouldIgnore(this IFileSystemInfo info) => (info.Attributes & FileAttributes.Hidden) != 0;
    }
}
