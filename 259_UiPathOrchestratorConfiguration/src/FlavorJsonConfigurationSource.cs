/*
 * Configuration source that locates the flavors JSON file and hands it to JsonFlavorProvider. The
 * path comes from FlavorDiscoverer, and when that is unset it defaults to App_Data\Flavors.json
 * under the application base directory. If no file exists at the path, an empty provider is
 * returned instead.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Json;
using Microsoft.Extensions.FileProviders;
using System.Collections.Generic;
using System.IO;

namespace UiPath.Orchestrator.Configuration
{
    public class FlavorJsonConfigurationSource : JsonConfigurationSource
    {
        public string SectionName { get; set; }

        public string Flavor { get; set; }

        public override IConfigurationProvider Build(IConfigurationBuilder builder)
        {
            // Fills in base-class defaults from the builder first; FileProvider is then replaced
            // below for the located file.
            EnsureDefaults(builder);

            // An explicitly configured path wins, and the default location is used only when none
            // is set.
            var path = FlavorDiscoverer.GetJsonFlavorsPath() ?? GetDefaultPath();

            if (path == null || !File.Exists(path))
                return new EmptyConfigurationProvider();

            // A relative path is read from the working folder.
            FileProvider = new PhysicalFileProvider(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
            // Path is relative to the FileProvider root, so only the file name is kept.
            Path = System.IO.Path.GetFileName(path);
            Optional = true;

            return new JsonFlavorProvider(this);
        }

        private static string GetDefaultPath()
        {
            var applicationBaseDir = ApplicationContext.GetBaseDirectory();

            // For example, a base directory of "C:\app" resolves to
            // "C:\app\App_Data\Flavors.json".
            return GetPath(new List<string>{ applicationBaseDir, @"App_Data\" });
        }

        private static string GetPath(List<string> parts)
        {
            parts.Add(@"Flavors.json");
            var fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(parts.ToArray()));
            // Returning null here makes Build fall back to the empty provider.
            if (!File.Exists(fullPath))
                return null;
            return fullPath;
        }
    }
}
