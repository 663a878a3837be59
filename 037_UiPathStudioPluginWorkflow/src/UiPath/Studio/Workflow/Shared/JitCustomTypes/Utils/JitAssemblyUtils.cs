using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UiPath.Studio.Workflow.Shared.JitCustomTypes.Utils
{
    /// <summary>
    /// Where a project keeps its just-in-time compiled custom type assemblies, and the signatures
    /// that name their bundles. Each bundle gets its own folder below the project's local JIT
    /// folder; the versioned state and schema files stand in that folder itself, so that clearing
    /// the old bundle folders leaves them in place.
    /// </summary>
    public static class JitAssemblyUtils
    {
        /// <summary>The project's local data folder, never copied or committed with the project.</summary>
        public const string LocalDataFolderName = ".local";

        public const string JitAssembliesFolderName = "JitCustomTypes";

        /// <summary>The format version of the files that GetJitResourceVersionedPath names.</summary>
        public const int ResourcesVersion = 1;

        public static string GetJitAssembliesLocalDirectory(string projectDirectory)
        {
            return Path.Combine(projectDirectory, LocalDataFolderName, JitAssembliesFolderName);
        }

        public static string GetJitResourcePath(string projectDirectory, string resourceName)
        {
            return Path.Combine(GetJitAssembliesLocalDirectory(projectDirectory), resourceName);
        }

        /// <summary>
        /// A file of the JIT folder whose name carries the format version ("JitCustomTypes.json"
        /// is "JitCustomTypes.v1.json"), so that files of another format are not read.
        /// </summary>
        public static string GetJitResourceVersionedPath(string projectDirectory, string fileName)
        {
            var versionedName = $"{Path.GetFileNameWithoutExtension(fileName)}.v{ResourcesVersion}{Path.GetExtension(fileName)}";
            return GetJitResourcePath(projectDirectory, versionedName);
        }

        /// <summary>The folder name of a bundle: its hash, with what a file name can't hold replaced.</summary>
        public static string GetDirectoryName(string bundleHash)
        {
            if (string.IsNullOrEmpty(bundleHash))
            {
                return GetSignature(string.Empty);
            }

            var invalid = Path.GetInvalidFileNameChars();
            return new string(bundleHash.Select(c => invalid.Contains(c) || c == '+' || c == '=' ? '_' : c).ToArray());
        }

        /// <summary>The SHA-256 of the text, as lower-case hex.</summary>
        public static string GetSignature(string text)
        {
            using var sha = SHA256.Create();
            var bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
            var builder = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                builder.Append(b.ToString("x2"));
            }

            return builder.ToString();
        }

        /// <summary>The signature of a set of names: the same names in any order sign alike.</summary>
        public static string GetSignature(IEnumerable<string> names)
        {
            var ordered = (names ?? Enumerable.Empty<string>()).Where(name => name != null).OrderBy(name => name, StringComparer.Ordinal);
            return GetSignature(string.Join("\n", ordered));
        }

        public static string StringToBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
    }
}
