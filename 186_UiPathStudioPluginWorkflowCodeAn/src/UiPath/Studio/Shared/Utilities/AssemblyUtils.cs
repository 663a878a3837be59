using System;
using System.Reflection;
using UiPath.Shared;

namespace UiPath.Studio.Shared.Utilities
{
    internal static class AssemblyUtils
    {
        /// <summary>
        /// The name read from an assembly file's metadata; null when the file is missing or holds no
        /// assembly.
        /// </summary>
        public static AssemblyName GetAssemblyName(string assemblyPath)
        {
            try
            {
                return AssemblyName.GetAssemblyName(assemblyPath);
            }
            catch (Exception e)
            {
                e.Trace(assemblyPath);
                return null;
            }
        }
    }
}
