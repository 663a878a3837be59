using System;
using System.IO;

namespace UiPath.Shared
{
    public static class FileHelpers
    {
        /// <summary>
        /// The path of a file that ships beside the running program.
        /// </summary>
        public static string GetAppPath(string fileName) => Path.Combine(AppContext.BaseDirectory, fileName);
    }
}
