/*
 * Reads a whole embedded resource from the given assembly as text and disposes the stream
 * afterwards.
 */
using System.IO;
using System.Reflection;

namespace UiPath.Core.Resources
{
    public class ResourceUtils
    {
        public static string GetTextEmbeddedResource(string resourcePath, Assembly assemblyWithResource)
        {
            using(var resource = assemblyWithResource.GetManifestResourceStream(resourcePath))
            {
                // A missing resource gives a null stream, and the StreamReader then throws.
                return new StreamReader(resource).ReadToEnd();
            }
        }
    }
}
