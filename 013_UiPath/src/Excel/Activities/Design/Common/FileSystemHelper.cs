using System.Diagnostics;
using System.IO;

namespace UiPath.Excel.Activities.Design.Common
{
    internal static class FileSystemHelper
    {
        public static void OpenContainingFolder(string path)
        {
            // The process object is disposed once started; explorer keeps running on its own.
            using (var process = new Process())
            {
                process.StartInfo = new ProcessStartInfo
                {
                    FileName = "explorer.exe",
                    UseShellExecute = true
                };

                if (File.Exists(path))
                {
                    // The path points to file so show the file in the explorer
                    process.StartInfo.Arguments = ("/select,\"" + path + "\""); 
                }
                else
                {
                    // The path points to a folder, explorer will fallback to showing MyDocuments
                    // but to be sure we'll try to show the folder in case it's verified to exist
                    string dirPath = Path.GetDirectoryName(path);
                    if (Directory.Exists(dirPath))
                    {
                        process.StartInfo.Arguments = "\"" + dirPath + "\"";
                    }
                    else
                    {
                        // Thrown rather than letting explorer open a default folder the user did
                        // not ask for.
                        throw new DirectoryNotFoundException(string.Format(Properties.UiPath_Excel_Activities_Design.FileSystemHelper_FolderNotFound, dirPath));
                    }
                }

                process.Start();
            }

        }
    }
}
