using System;
using System.IO;
using System.IO.Abstractions;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities
{
    /// <summary>
    /// Which files of a project are its code, as the code analysis and the design-time build see them.
    /// </summary>
    internal static class CodeFileExtensions
    {
        private const string CodedWorkflowFileName = "CodedWorkflow.cs";

        /// <summary>
        /// A file the editor or the package installer keeps for itself: a name that starts with ~, or
        /// anything under .local\install but the generated CodedWorkflow.cs.
        /// </summary>
        public static bool IsTemporaryCodeFile(this string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            var fileName = Path.GetFileName(filePath);
            var directory = (Path.GetDirectoryName(filePath) ?? string.Empty).Replace('/', '\\');
            return fileName.StartsWith("~", StringComparison.Ordinal)
                || (directory.IndexOf(@".local\install", StringComparison.OrdinalIgnoreCase) >= 0 && fileName != CodedWorkflowFileName);
        }

        /// <summary>A C# file of the project that is built with it (no temporary file).</summary>
        public static bool IsCompilableCodeFile(this string filePath)
        {
            return !string.IsNullOrEmpty(filePath)
                && string.Equals(Path.GetExtension(filePath), ".cs", StringComparison.OrdinalIgnoreCase)
                && !filePath.IsTemporaryCodeFile();
        }

        /// <summary>The file's text; empty when it can't be read (gone, locked or not allowed).</summary>
        public static string SafeReadAllText(this IFile file, string path)
        {
            try
            {
                return file.ReadAllText(path);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                return string.Empty;
            }
        }
    }

    /// <summary>Combines hash codes, in order.</summary>
    internal static class HashCodeCombiner
    {
        public static int Combine(int first, int second)
        {
            unchecked
            {
                return ((first << 5) + first) ^ second;
            }
        }
    }
}
