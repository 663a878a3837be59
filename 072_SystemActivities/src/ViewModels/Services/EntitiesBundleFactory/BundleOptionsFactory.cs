/*
 * Turns JSON text into a BundleOptions record that holds a bundle name, a content hash and a
 * callback that returns the bundle. The text is checked and then parsed, and a repeated property
 * name is an error. The JsonSourceType string then picks the sample-JSON builder or one of two
 * schema builders. The bundle is built right away and hashed once with SHA-256 over its types,
 * properties and attributes. The CreateBundle lambda captures that bundle, so every call to the
 * delegate yields the same bundle instance.
 */
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Activities.ViewModels.Resources;
using System.Activities.ViewModels.Services.EntitiesBundleFactory.Helpers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Activities.ViewModels.Services.EntitiesBundleFactory
{
    public class BundleOptionsFactory : IBundleOptionsFactory
    {
        /// <summary>
        /// The constructor is private, so callers reach the factory through this one shared
        /// instance. The type keeps no per-call state.
        /// </summary>
        public static IBundleOptionsFactory Instance { get; } = new BundleOptionsFactory();

        /// <summary>
        /// Makes JObject.Parse throw when one object repeats a property name, instead of letting
        /// the later value replace the earlier one. As a result the bundle and its hash see exactly
        /// one definition per name.
        /// </summary>
        private static readonly JsonLoadSettings _jsonLoadSettings = new JsonLoadSettings() { DuplicatePropertyNameHandling = DuplicatePropertyNameHandling.Error };

        private BundleOptionsFactory()
        {
        }

        /// <summary>
        /// This is an explicit interface implementation, so the method can only be called through
        /// IBundleOptionsFactory. It forwards to the private overload.
        /// </summary>
        BundleOptions IBundleOptionsFactory.FromString(string source, BundleOptionsFactoryParameters parameters)
            => FromString(source, parameters);

        private BundleOptions FromString(string source, BundleOptionsFactoryParameters parameters)
        {
            // Whitespace-only text is rejected with an ArgumentNullException, the same as null or
            // empty text.
            if (string.IsNullOrWhiteSpace(source))
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (string.IsNullOrWhiteSpace(parameters.CustomTypeName))
            {
                throw new ArgumentNullException(nameof(parameters.CustomTypeName));
            }
            if (string.IsNullOrWhiteSpace(parameters.JsonSourceType))
            {
                throw new ArgumentNullException(nameof(parameters.JsonSourceType));
            }

            var bundleName = parameters.CustomTypeName;

            // The custom type name becomes the bundle name that is passed to the builders below,
            // so it must already be valid identifier syntax.
            if (!IdentifierResolver.ValidateIdentifierSyntax(bundleName))
            {
                throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_InvalidRootName)
                    .WithNodeName(bundleName)
                    .BuildArgumentException();
            }

            JObject parsedJson;

            // Json.NET reader errors are rethrown as a FormatException that keeps the original
            // message and the inner exception.
            try
            {
                parsedJson = JObject.Parse(source, _jsonLoadSettings);
            }
            catch (JsonReaderException ex)
            {
                throw new FormatException(ex.Message, ex);
            }

            EntitiesBundle bundle;

            // The match is exact and case-sensitive, so a value such as "json" falls through to
            // the default branch.
            switch (parameters.JsonSourceType)
            {
                case "Json":
                    bundle = JsonEntitiesBundleFactory.GetEntitiesBundle(parsedJson, bundleName);
                    break;

                case "JsonSchema":
                    bundle = SchemaEntitiesBundleFactory.GetSingleEntityBundle(parsedJson, bundleName);
                    break;

                case "ComplexJsonSchema":
                    bundle = SchemaEntitiesBundleFactory.GetEntitiesBundle(parsedJson, bundleName);
                    break;

                default:
                    throw new ArgumentException("Unknown JSON source type: " + parameters.JsonSourceType, nameof(parameters.JsonSourceType));
            }

            // The hash is computed here, once, from the finished bundle. The lambda returns an
            // already completed task that wraps the same bundle.
            return new BundleOptions
            {
                BundleName = bundleName,
                Hash = GetBundleHash(bundle),
                CreateBundle = () => Task.FromResult(bundle)
            };
        }

        /// <summary>
        /// Feeds UTF-8 bytes into one incremental SHA-256 in the order of the types, then their
        /// properties, then their attributes. Reordering types or properties therefore changes the
        /// hash even when the content is the same.
        /// </summary>
        private string GetBundleHash(EntitiesBundle entitiesBundle)
        {
            using var incrementalHashAlgorithm = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
            var encoding = Encoding.UTF8;

            foreach (var type in entitiesBundle.Types)
            {
                incrementalHashAlgorithm.AppendData(encoding.GetBytes(type.Name));

                foreach (var property in type.Properties)
                {
                    // BitConverter.GetBytes on a bool yields a single byte, 1 or 0, so the
                    // collection flag adds one byte per property.
                    incrementalHashAlgorithm.AppendData(BitConverter.GetBytes(property.IsCollection));
                    incrementalHashAlgorithm.AppendData(encoding.GetBytes(property.Name));
                    // The definition name is used when one is set. Otherwise the CLR type's short
                    // name is used, for example "String" for typeof(string).
                    incrementalHashAlgorithm.AppendData(encoding.GetBytes(property.Type.DefinitionName ?? property.Type.ClrType.Name));

                    foreach (var attribute in property.Attributes)
                    {
                        incrementalHashAlgorithm.AppendData(encoding.GetBytes(attribute.Type.ClrType.Name));

                        // Only an attribute with exactly one constructor argument adds that
                        // argument's ToString text. An attribute with no arguments, or with
                        // several, adds only its type name.
                        if (attribute.ConstructorArguments.Count == 1)
                        {
                            incrementalHashAlgorithm.AppendData(encoding.GetBytes(attribute.ConstructorArguments[0].Value.ToString()));
                        }
                    }
                }
            }

            // A SHA-256 digest is 32 bytes, so the Base64 result is always 44 characters.
            return Convert.ToBase64String(incrementalHashAlgorithm.GetHashAndReset());
        }
    }
}
