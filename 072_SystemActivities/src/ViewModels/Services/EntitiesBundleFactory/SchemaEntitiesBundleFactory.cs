/*
 * Turns a JSON Schema object into an EntitiesBundle of entity types. GetSingleEntityBundle maps
 * only top-level properties into one entity; GetEntitiesBundle converts the schema to a candidate
 * tree, collects each distinct nested object depth first, then names per-object property
 * identifiers before class names, so a class can steer clear of its own properties. The root
 * entity comes first in the result.
 */
using Newtonsoft.Json.Linq;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Services.EntitiesBundleFactory.CandidateTree;
using System.Activities.ViewModels.Services.EntitiesBundleFactory.Helpers;
using System.Activities.ViewModels.Resources;

namespace System.Activities.ViewModels.Services.EntitiesBundleFactory
{
    internal static class SchemaEntitiesBundleFactory
    {
        public static EntitiesBundle GetSingleEntityBundle(JObject schema, string bundleName)
        {
            // Nested objects are not expanded here; an object-typed property maps to object.
            IEnumerable<JProperty> properties = schema.GetSchemaProperties();
            if (!properties.Any())
            {
                throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_EmptyRootElement)
                    .WithNodeName(bundleName)
                    .WithNodeTypes(schema.GetSchemaType())
                    .BuildFormatException();
            }

            EntityType rootEntity = new()
            {
                Name = bundleName,
                Properties = properties.Select(property => 
                    new EntityProperty
                    {
                        Name = EntityHelpers.EnsureValidCSharpIdentifier(property.Name), 
                        Type = GetType(property.Value as JObject),
                        Attributes = EntityHelpers.AddPropertyAttributes(property.Name)
                    }).ToArray()
            };
            return new EntitiesBundle(new[] { rootEntity });
        }

        public static EntitiesBundle GetEntitiesBundle(JObject schema, string bundleName)
        {
            return new EntitiesBundle(GetEntitiesTypes(schema, bundleName));
        }

        private static EntityType[] GetEntitiesTypes(JObject schema, string rootName)
        {
            CandidateTreeConverter candidateConverter = new();
            // Any result other than an object candidate, null included, ends in EmptyRootSchema.
            if (candidateConverter.ConvertRootSchemaToCandidate(schema, rootName) is not CandidateObject rootObject)
            {
                throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_EmptyRootSchema)
                    .WithNodeName(rootName)
                    .BuildFormatException();
            }

            // Traversal keeps repeats of shared objects: root R with children A and B that both
            // hold C yields R, A, C, B, C, and candidates becomes A, C, B.
            CandidateObject[] traversal = DepthFirstTraversal(rootObject).ToArray();
            CandidateObject[] candidates = traversal
                .DistinctBy(x => x.GetHashCode()) // this excludes children with references to objects already processed
                .Skip(1) // the roots object is extracted separately and skipped in this enumeration
                .ToArray();

            // Properties come first because ClassNameResolver compares each class name with its
            // properties' ValidIdentifier values.
            EnsureCandidatesPropertiesHaveValidIdentifiers(candidates, rootObject);
            EnsureChildCandidatesHaveValidIdentifiers(candidates, traversal, rootObject);

            return candidates.Prepend(rootObject).Select(candidate => candidate.ToEntityType()).ToArray();
        }

        private static IEnumerable<CandidateObject> DepthFirstTraversal(CandidateObject obj)
        {
            // Pre-order: each object precedes its descendants; non-object property values are not
            // descended into.
            return obj.Properties.Select(p => p.Value).OfType<CandidateObject>().SelectMany(DepthFirstTraversal).Prepend(obj);
        }

        private static void EnsureCandidatesPropertiesHaveValidIdentifiers(
            CandidateObject[] candidates,
            CandidateObject rootObject)
        {
            // Registering the root's name here makes a root property with the same valid name take
            // a suffix, e.g. root "Order" with property "Order" gives "Order_1".
            IdentifierResolver rootPropertyNameResolver = new();
            rootPropertyNameResolver.RegisterIdentifierIfValid(rootObject);
            EnsurePropertiesHaveValidIdentifiers(rootPropertyNameResolver, rootObject.Properties);

            foreach (CandidateObject candidate in candidates)
            {
                // A fresh resolver per object, so property names need only be unique within that
                // object.
                EnsurePropertiesHaveValidIdentifiers(new IdentifierResolver(), candidate.Properties);
            }
        }

        private static void EnsurePropertiesHaveValidIdentifiers(
            IdentifierResolver propertyNameResolver,
            CandidateProperty[] properties)
        {
            // Valid names claim their spelling before any escaping, so "a b" becomes "a_b_1"
            // rather than taking a real "a_b" property's name.
            foreach (CandidateProperty property in properties)
            {
                propertyNameResolver.RegisterIdentifierIfValid(property);
            }

            foreach (CandidateProperty property in properties)
            {
                propertyNameResolver.EnsureCandidateHasValidIdentifier(property);
            }
        }

        private static void EnsureChildCandidatesHaveValidIdentifiers(
            CandidateObject[] uniqueCandidates,
            CandidateObject[] candidates,
            CandidateObject rootObject)
        {
            // the validation below and EnsureCandidatesPropertiesHaveValidIdentifiers are
            // an optimization based on the assumption that class names are the most critical
            // and they should be validated first because we can not expect the candidates to restore them
            rootObject.ValidIdentifier = rootObject.Name;
            // The root's name is used unescaped; one resolver spans all classes, so the class
            // names it assigns are distinct.
            ClassNameResolver classNameResolver = new();
            classNameResolver.RegisterIdentifierIfValid(rootObject);
            foreach (CandidateObject candidate in uniqueCandidates)
            {
                classNameResolver.RegisterIdentifierIfValid(candidate);
            }
            foreach (CandidateObject candidate in uniqueCandidates)
            {
                classNameResolver.EnsureCandidateHasValidIdentifier(candidate);
            }

            // Repeated occurrences that are separate instances with an equal hash code still lack
            // a name and receive the one already mapped to that hash.
            foreach (CandidateObject candidate in candidates)
            {
                if (candidate.ValidIdentifier == null)
                {
                    classNameResolver.EnsureCandidateHasValidIdentifier(candidate);
                }
            }
        }

        /// <summary>
        /// Arrays recurse into items, e.g. an array of integer arrays gives int[][]; an array
        /// without items gives object[], and anything else gives object.
        /// </summary>
        internal static Type GetType(JObject schema)
        {
            return schema.GetSchemaType() switch
            {
                JsonSchemaKeywords.SchemaValueType.Integer => typeof(int),
                JsonSchemaKeywords.SchemaValueType.Boolean => typeof(bool),
                JsonSchemaKeywords.SchemaValueType.String => typeof(string),
                JsonSchemaKeywords.SchemaValueType.Number => typeof(double),
                JsonSchemaKeywords.SchemaValueType.Array => schema.TryGetSchemaItems(out JObject items)
                    ? GetType(items).MakeArrayType()
                    : typeof(object[]),
                _ => typeof(object)
            };
        }
    }
}
