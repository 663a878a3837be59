/*
 * Turns YAML text into workflow models. Deserialize and DeserializeActivity each build a new
 * LMYamlNodeDeserializer and a deserializer wired to it. They parse the text as an LMYamlModel or
 * an ActivityModel and return it with the errors that node deserializer collected during that one
 * parse. DeserializeDependencies uses a plain deserializer without the node deserializer and reads
 * only the "packages" list. All three deserializers use LMYamlNamingConvention and skip unknown
 * keys.
 */
using System.Collections.Concurrent;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace UiPath.LanguageModel.Workflow.Yaml
{
    internal class LMYamlModelGenerator : ILMYamlModelGenerator
    {
        public LMYamlModelDeserializationResult Deserialize(string yamlString, bool translateInterpolated = false)
        {
            // The node deserializer owns the error bag, so a new instance per call keeps errors
            // from separate parses apart.
            var nodeDeserializer = new LMYamlNodeDeserializer(translateInterpolated);
            var deserializer = CreateDeserializer(nodeDeserializer);
            var result = deserializer.Deserialize<LMYamlModel>(yamlString);
            return new LMYamlModelDeserializationResult
            {
                Model = result,
                Errors = nodeDeserializer.DeserializationErrors
            };
        }

        public LMYamlActivityDeserializationResult DeserializeActivity(string activityYaml, bool translateInterpolated = false)
        {
            var nodeDeserializer = new LMYamlNodeDeserializer(translateInterpolated);
            var deserializer = CreateDeserializer(nodeDeserializer);
            var result = deserializer.Deserialize<ActivityModel>(activityYaml);
            return new LMYamlActivityDeserializationResult
            {
                Model = result,
                Errors = nodeDeserializer.DeserializationErrors
            };
        }

        public LMYamlDependenciesModel DeserializeDependencies(string yamlString)
        {
            var deserializer = new DeserializerBuilder()
                .WithNamingConvention(new LMYamlNamingConvention())
                .IgnoreUnmatchedProperties()
                .Build();
            // The document is read into a loosely typed dictionary, so every top-level key other
            // than "packages" is ignored.
            var yamlConfig = deserializer.Deserialize<Dictionary<string, object>>(new StringReader(yamlString));

            // An absent "packages" key, or a present key whose value is
            // not a list, becomes an empty list.
            yamlConfig.TryGetValue("packages", out var packagesValue);
            var packagesList = packagesValue as List<object>;
            if (packagesList == null)
            {
                packagesList = new List<object>();
            }

            var packages = new List<string>();
            foreach (var obj in packagesList)
            {
                // Each list item is stored as its ToString() text; YamlDotNet reads an untyped
                // scalar item as a string, so it comes through as written.
                packages.Add(obj.ToString());
            }

            return new LMYamlDependenciesModel
            {
                Packages = packages
            };
        }

        /// <summary>
        /// Shared by Deserialize and DeserializeActivity so both use the same node deserializer
        /// instance, naming convention and skipping of unknown keys.
        /// </summary>
        private static IDeserializer CreateDeserializer(LMYamlNodeDeserializer nodeDeserializer)
        {
            return new DeserializerBuilder()
                .WithNodeDeserializer(nodeDeserializer)
                .WithNamingConvention(new LMYamlNamingConvention())
                .IgnoreUnmatchedProperties()
                .Build();
        }
    }
}
