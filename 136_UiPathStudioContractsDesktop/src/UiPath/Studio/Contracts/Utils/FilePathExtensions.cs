using System;
using System.IO;

namespace UiPath.Studio.Contracts.Utils
{
    public static class FilePathExtensions
    {
        /// <summary>True for a C# code file's path (.cs, in any case); false for null.</summary>
        public static bool HasCSharpExtension(this string filePath) =>
            filePath != null && string.Equals(Path.GetExtension(filePath), ".cs", StringComparison.OrdinalIgnoreCase);
    }
}
