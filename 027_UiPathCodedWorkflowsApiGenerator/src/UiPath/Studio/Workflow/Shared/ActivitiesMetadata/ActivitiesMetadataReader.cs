using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UiPath.Studio.Workflow.Shared.ActivitiesMetadata
{
    /// <summary>
    /// Reads the activities metadata embedded in an activities assembly.
    /// </summary>
    public static class ActivitiesMetadataReader
    {
        public const string MetadataResourceSuffix = ".ActivitiesMetadata.json";

        /// <summary>
        /// Parses the first embedded resource whose name ends with ".ActivitiesMetadata.json"; an
        /// assembly without one gives metadata with no activities.
        /// </summary>
        public static ActivitiesAssemblyInformation ParseActivityMetadataJson(Assembly assembly)
        {
            var resourceName = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n.EndsWith(MetadataResourceSuffix, StringComparison.OrdinalIgnoreCase));
            if (resourceName == null)
            {
                return new ActivitiesAssemblyInformation();
            }

            using var stream = assembly.GetManifestResourceStream(resourceName);
            using var reader = new StreamReader(stream!);
            var information = JsonConvert.DeserializeObject<ActivitiesAssemblyInformation>(reader.ReadToEnd())
                              ?? new ActivitiesAssemblyInformation();
            information.Activities ??= new();
            return information;
        }
    }
}
