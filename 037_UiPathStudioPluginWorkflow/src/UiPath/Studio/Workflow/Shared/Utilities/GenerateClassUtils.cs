using System.IO;
using System.Linq;
using System.Text;

namespace UiPath.Studio.Workflow.Shared.Utilities
{
    /// <summary>
    /// The names of the class that a library generates for one of its workflows: the namespace is the library's
    /// name followed by the workflow's folders, the class name is the workflow's file name, each made a valid
    /// identifier.
    /// </summary>
    public static class GenerateClassUtils
    {
        /// <summary>For example, "Folder/Sub Folder/Main.xaml" in library "My.Library" gives "My.Library.Folder.Sub_Folder".</summary>
        public static string ComputeNamespace(string relativeWorkflowPath, string libraryName)
        {
            var folders = (Path.GetDirectoryName(relativeWorkflowPath) ?? string.Empty)
                .Split(new[] { '\\', '/' }, System.StringSplitOptions.RemoveEmptyEntries);
            var parts = (libraryName ?? string.Empty).Split('.').Concat(folders)
                .Where(p => p.Length > 0)
                .Select(GenerateValidIdentifier);
            return string.Join(".", parts);
        }

        /// <summary>For example, "Folder/My Workflow.xaml" gives "My_Workflow".</summary>
        public static string ComputeClassName(string relativeWorkflowPath)
            => GenerateValidIdentifier(Path.GetFileNameWithoutExtension(relativeWorkflowPath));

        /// <summary>Replaces each character that an identifier can't hold with '_', and starts with '_' a name that starts with a digit.</summary>
        public static string GenerateValidIdentifier(string name)
        {
            var builder = new StringBuilder();
            foreach (var c in name ?? string.Empty)
            {
                builder.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
            }

            if (builder.Length == 0 || char.IsDigit(builder[0]))
            {
                builder.Insert(0, '_');
            }

            return builder.ToString();
        }

        /// <summary>As <see cref="GenerateValidIdentifier(string)"/>; tells <paramref name="report"/> when the name had to be changed.</summary>
        public static string GenerateValidIdentifier(string name, System.Action<string> report)
        {
            var identifier = GenerateValidIdentifier(name);
            if (identifier != name)
            {
                report?.Invoke($"'{name}' is not a valid identifier: '{identifier}' is used instead.");
            }

            return identifier;
        }
    }
}
