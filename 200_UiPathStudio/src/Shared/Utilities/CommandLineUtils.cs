using System.IO.Abstractions;

namespace UiPath.Studio.Shared.Utilities
{
    public static class CommandLineUtils
    {
        /// <summary>
        /// The path of the program in the directory: its .exe, or else the .dll of its portable build;
        /// null when neither is there.
        /// </summary>
        public static string GetExeOrPortableCommandLinePath(IFileSystem fileSystem, string directory, string exeName)
        {
            var exePath = fileSystem.Path.Combine(directory, exeName);
            if (fileSystem.File.Exists(exePath))
            {
                return exePath;
            }

            var portablePath = fileSystem.Path.ChangeExtension(exePath, ".dll");
            return fileSystem.File.Exists(portablePath) ? portablePath : null;
        }
    }
}
