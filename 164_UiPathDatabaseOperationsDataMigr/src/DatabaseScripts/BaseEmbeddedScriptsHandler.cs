/*
 * Loads SQL script text from manifest resources of the concrete subclass's assembly, picking the
 * script whose resource name ends with the requested name. The list of resource names is read
 * once, on the first lookup, and then reused. The script text itself is read anew on every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;

namespace UiPath.DatabaseOperations.DataMigration.DatabaseScripts
{
    /// <summary>
    /// Base for handlers that load SQL script templates embedded as manifest resources in the
    /// assembly of the concrete handler.
    /// </summary>
    public abstract class BaseEmbeddedScriptsHandler
    {
        /// <summary>
        /// Filled on the first access to Value; Lazy's default mode runs the factory only once,
        /// even when the first calls overlap.
        /// </summary>
        private readonly Lazy<List<string>> _resourcesFullNames;

        protected BaseEmbeddedScriptsHandler()
        {
            _resourcesFullNames = new Lazy<List<string>>(GetEmbeddedResourcesNames);
        }

        protected async Task<string> GetEmbeddedResourceTextAsync(string scriptName)
        {
            if(string.IsNullOrWhiteSpace(scriptName))
            {
                throw new ArgumentException("ScriptName parameter is invalid", nameof(scriptName));
            }

            // Suffix match: "CheckReferencesTemplate.sql" finds a name such as
            // "X.Scripts.CheckReferencesTemplate.sql". If several names share the suffix, the
            // first in the assembly's listing wins.
            var resourceName = _resourcesFullNames.Value
                .FirstOrDefault(x => x.EndsWith(scriptName));

            if (string.IsNullOrEmpty(resourceName))
            {
                throw new MissingManifestResourceException($"{scriptName} not found in the assembly resources");
            }

            using var stream = GetType().Assembly.GetManifestResourceStream(resourceName);

            if (stream == null)
            {
                throw new MissingManifestResourceException($"{scriptName} not found in the assembly resources");
            }

            using var reader = new StreamReader(stream);
            // The using declarations dispose the reader first and then the resource stream when
            // the method ends.
            return await reader.ReadToEndAsync();
        }

        private List<string> GetEmbeddedResourcesNames()
        {
            return GetType().Assembly.GetManifestResourceNames().ToList();
        }
    }
}
