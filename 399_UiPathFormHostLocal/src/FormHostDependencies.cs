/*
 * Builds, once and on first access, the list of distinct directories that hold the assemblies this
 * assembly references. An assembly that fails to load contributes an empty string, which is
 * removed before the array is cached.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UiPath.Form.Host.Local
{
    public static class FormHostDependencies
    {
        private static readonly Lazy<string[]> _pathCache = new Lazy<string[]>(() => Assembly.GetExecutingAssembly()
            .GetReferencedAssemblies()
            .Select(a => { try { return Path.GetDirectoryName(Assembly.Load(a).Location); } catch { } return string.Empty; })
            .Distinct()
            .Except(new[] { string.Empty })
            .ToArray());

        public static string[] Paths => _pathCache.Value;
    }
}
