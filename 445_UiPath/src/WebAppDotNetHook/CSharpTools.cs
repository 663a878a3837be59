using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace UiPath.WebAppDotNetHook
{
    static class CSharpTools
    {
        /// <summary>
        /// For each name, in the order given, whether an assembly of that simple name is loaded in
        /// the current domain.
        /// </summary>
        public static bool[] CurrentDomainContainsAssemblies(params string[] assemblyNames)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetName().Name)
                .ToList();
            return assemblyNames
                .Select(name => loaded.Any(l => string.Equals(l, name, StringComparison.OrdinalIgnoreCase)))
                .ToArray();
        }
    }

    static class Win32Native
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetParent(IntPtr hWnd);
    }
}
