using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UiPath.Shared
{
    /// <summary>
    /// The plug-in's view of the host program's own assemblies.
    /// </summary>
    internal static class AssemblyUtils
    {
        /// <summary>
        /// The assemblies in the host's bin folder (the running program's base directory): for each,
        /// its simple name (Item1) and its file path (Item2). Files that are no .NET assembly are skipped.
        /// </summary>
        public static IEnumerable<Tuple<string, string>> GetBinAssemblies()
        {
            var binFolder = AppDomain.CurrentDomain.BaseDirectory;
            if (string.IsNullOrEmpty(binFolder) || !Directory.Exists(binFolder))
            {
                yield break;
            }

            foreach (var file in Directory.EnumerateFiles(binFolder, "*.*", SearchOption.TopDirectoryOnly))
            {
                var extension = Path.GetExtension(file);
                if (!extension.Equals(".dll", StringComparison.OrdinalIgnoreCase) && !extension.Equals(".exe", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string name;
                try
                {
                    name = AssemblyName.GetAssemblyName(file).Name;
                }
                catch (Exception ex) when (ex is BadImageFormatException || ex is IOException || ex is UnauthorizedAccessException)
                {
                    continue;
                }

                yield return Tuple.Create(name, file);
            }
        }
    }
}
