/*
 * Configuration provider that loads one section of the selected flavor from the flavors JSON file.
 * Each top-level property of that section becomes a key of the form "Section:Property".
 */
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace UiPath.Orchestrator.Configuration
{
    public class JsonFlavorProvider : ConfigurationProvider
    {
        private readonly FlavorJsonConfigurationSource _source;

        public JsonFlavorProvider(FlavorJsonConfigurationSource source)
        {
            _source = source;
        }

        public override void Load()
        {
            // Without all three values nothing is loaded, and any existing Data is left untouched.
            if (string.IsNullOrWhiteSpace(_source.SectionName) || string.IsNullOrWhiteSpace(_source.Path) || string.IsNullOrWhiteSpace(_source.Flavor)) return;

            var fileInfo = _source.FileProvider.GetFileInfo(_source.Path);

            if (!fileInfo.Exists) return;

            // The stream factory is passed as a delegate, so the file is opened only when the
            // flavor name is not blank.
            var flavorConfigurations = FlavorJsonReader.Read(_source.Flavor, fileInfo.CreateReadStream);

            if (flavorConfigurations == null) return;

            if (!flavorConfigurations.TryGetValue(_source.SectionName, System.StringComparison.OrdinalIgnoreCase, out var sectionValues)) return;

            // Data is cleared only once the section has been found, so a flavor that lacks the
            // section keeps the earlier data.
            Data.Clear();
            // Only direct properties are taken, and nested children are not flattened.
            foreach (var item in sectionValues.Children().OfType<Newtonsoft.Json.Linq.JProperty>())
                TryAdd(item);
        }

        private void TryAdd(Newtonsoft.Json.Linq.JProperty prop)
        {
            try
            {
                // For example, "MaxItems": 5 in "appSettings" becomes "appSettings:MaxItems" =
                // "5". A nested object or array value throws here, and so does a key that is
                // already in Data.
                Data.Add($"{_source.SectionName}:{prop.Name}", prop.Value.Value<string>());
            }
            catch (System.Exception e)
            {
                // The error is written to the console and then rethrown, so the whole load fails.
                System.Console.WriteLine(e);
                throw;
            }
        }
    }
}
