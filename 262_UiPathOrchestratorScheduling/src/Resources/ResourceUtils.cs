using System.IO;
using System.Reflection;

namespace UiPath.Orchestrator.Core.Resources
{
    /// <summary>
    /// Reads embedded text resources. Kept in this assembly, its only user: declared in the core's
    /// assembly, this namespace would hide the UiPath.Orchestrator.Resources names that the core's
    /// own files reach as "Resources.Enums".
    /// </summary>
    public static class ResourceUtils
    {
        /// <summary>
        /// Reads a whole embedded text resource (UTF-8 unless a byte-order mark says otherwise);
        /// throws FileNotFoundException for an unknown name.
        /// </summary>
        public static string GetTextEmbeddedResource(string resourcePath, Assembly assemblyWithResource)
        {
            using var resource = assemblyWithResource.GetManifestResourceStream(resourcePath)
                ?? throw new FileNotFoundException($"Embedded resource {resourcePath} not found.", resourcePath);
            using var reader = new StreamReader(resource);
            return reader.ReadToEnd();
        }
    }
}
