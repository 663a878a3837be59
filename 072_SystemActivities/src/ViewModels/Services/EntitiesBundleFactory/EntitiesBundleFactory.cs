/*
 * Builds entity bundles either from JSON Schema text or from an already parsed JSON token.
 * SchemaEntitiesBundleFactory and JsonEntitiesBundleFactory do the actual type generation. Unlike
 * BundleOptionsFactory, it returns the bundle directly, lets Json.NET parse exceptions propagate
 * unwrapped, and makes up a bundle name when none is given.
 */
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Activities.ViewModels.Resources;
using System.Activities.ViewModels.Services.EntitiesBundleFactory.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Activities.ViewModels.Services.EntitiesBundleFactory
{
    [Obsolete("Please use IBundleOptionsFactory instead")]
    public class EntitiesBundleFactory : IEntitiesBundleFactory
    {
        private static readonly JsonLoadSettings _jsonLoadSettings = new JsonLoadSettings() { DuplicatePropertyNameHandling = DuplicatePropertyNameHandling.Error };

        public EntitiesBundleFactory(Func<string, string> messageLocalizer = null)
        {
        }

        public EntitiesBundle FromJsonSchema(string jsonSchema)
        {
            // A null name triggers the naming fallback in the overload below.
            return FromJsonSchema(jsonSchema, null);
        }

        public EntitiesBundle FromJsonSchema(string jsonSchema, string bundleName)
        {
            if (string.IsNullOrWhiteSpace(jsonSchema))
            {
                throw new ArgumentNullException(nameof(jsonSchema));
            }

            // Duplicate property names throw here. Parse errors surface as Json.NET's own
            // exceptions.
            var parsedJson = JObject.Parse(jsonSchema, _jsonLoadSettings);

            if (string.IsNullOrWhiteSpace(bundleName))
            {
                // First tries the schema's title, made into an identifier. If that yields null,
                // the name becomes "Schema_" plus the last six of the 32 hex digits that a new
                // GUID has in "N" format, for example "Schema_3f9a1c". Two calls with the same
                // untitled schema therefore get different names.
                bundleName = EntityHelpers.EnsureValidCSharpIdentifier(parsedJson.GetTitle()) ?? $"Schema_{Guid.NewGuid().ToString("N").Substring(26, 6)}";
            }
            else if (!IdentifierResolver.ValidateIdentifierSyntax(bundleName))
            {
                throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_InvalidRootName)
                    .WithNodeName(bundleName)
                    .BuildArgumentException();
            }

            return SchemaEntitiesBundleFactory.GetSingleEntityBundle(parsedJson, bundleName);
        }

        public EntitiesBundle FromJsonSchemaRecursive(string jsonSchema, string bundleName)
        {
            // Only null or empty text is rejected here. Whitespace-only text reaches
            // JObject.Parse.
            if (string.IsNullOrEmpty(jsonSchema))
            {
                throw new ArgumentNullException(nameof(jsonSchema));
            }
            // Unlike FromJsonSchema, this method needs a name and has no fallback, so it must be
            // supplied and must pass the identifier check.
            if (bundleName == null)
            {
                throw new ArgumentNullException(nameof(bundleName));
            }
            if (!IdentifierResolver.ValidateIdentifierSyntax(bundleName))
            {
                throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_InvalidRootName)
                    .WithNodeName(bundleName)
                    .BuildArgumentException();
            }

            var parsedJson = JObject.Parse(jsonSchema, _jsonLoadSettings);

            return SchemaEntitiesBundleFactory.GetEntitiesBundle(parsedJson, bundleName);
        }

        public EntitiesBundle FromJToken(JToken source)
        {
            return FromJToken(source, null);
        }

        public EntitiesBundle FromJToken(JToken source, string bundleName)
        {
            // A missing name becomes "Json_" plus six random hex digits, taken the same way as for
            // untitled schemas. A name that is supplied is passed through as given.
            if (string.IsNullOrEmpty(bundleName))
            {
                bundleName = $"Json_{Guid.NewGuid().ToString("N").Substring(26, 6)}";
            }

            return JsonEntitiesBundleFactory.GetEntitiesBundle(source, bundleName);
        }
    }
}
