/*
 * Infers entity types from a sample JSON document. Each JSON object in the tree becomes a type,
 * named after the property that holds it, or after the bundle name at the root. Each property
 * becomes a typed member. The root object, or root array of objects, is flattened into all its
 * descendant tokens, and PropertyFilter groups their JProperty nodes by owner name. Properties
 * with the same name are merged by GenerateEntityProperties, which reduces all samples to one
 * token type and maps it to a CLR type or to another inferred type. Inconsistent samples throw
 * format exceptions that carry the node name, path and token types.
 */
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Resources;
using System.Activities.ViewModels.Services.EntitiesBundleFactory.Helpers;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace System.Activities.ViewModels.Services.EntitiesBundleFactory
{
    internal static class JsonEntitiesBundleFactory
    {
        public static EntitiesBundle GetEntitiesBundle(JToken jToken, string bundleName)
        {
            if (jToken == null)
            {
                throw new ArgumentNullException(nameof(jToken));
            }

            // HasValues is false for {} and [], and also for a scalar root such as 5, so all of
            // these are reported here as an empty root.
            if (!jToken.HasValues)
            {
                throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_EmptyRootElement)
                    .WithNodeName(bundleName)
                    .WithNodePath(jToken.Path)
                    .WithNodeTypes(jToken.Type.ToString())
                    .BuildFormatException();
            }

            // GenerateEntityTypeEnumerable is an iterator, so its checks and exceptions run only
            // when the sequence is enumerated.
            return new EntitiesBundle(GenerateEntitiesBundleInternal(jToken, bundleName));
        }

        private static IEnumerable<EntityType> GenerateEntitiesBundleInternal(JToken jToken, string parentName)
        {
            if (jToken is JObject flatJObject)
            {
                // Descendants walks every nested token, so the properties of nested objects and of
                // objects inside arrays are all collected together.
                return GenerateEntityTypeEnumerable(flatJObject.Descendants(), parentName);
            }

            if (jToken is JArray flatJArray)
            {
                // Every element of a root array must be an object. Their descendants are
                // concatenated, so all elements contribute properties to the same root type.
                // Because SelectMany is lazy, the not-uniform exception is raised during
                // enumeration.
                return GenerateEntityTypeEnumerable(flatJArray.SelectMany(token =>
                {
                    if (token is JObject jObject)
                    {
                        return jObject.Descendants();
                    }

                    throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_RootElementArrayNotUniform)
                        .WithNodeName(parentName)
                        .WithNodePath(token.Path)
                        .WithNodeTypes(token.Type.ToString())
                        .BuildFormatException();
                }), parentName);
            }

            if (jToken is JValue)
            {
                throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_RootElementValueTypeNotSupported)
                    .WithNodeName(parentName)
                    .WithNodePath(jToken.Path)
                    .WithNodeTypes(jToken.Type.ToString())
                    .BuildFormatException();
            }

            // Reached for any token kind that is not an object, an array or a value.
            throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_RootElementTokenNotRecognized)
                .WithNodeName(parentName)
                .WithNodePath(jToken.Path)
                .WithNodeTypes(jToken.Type.ToString())
                .BuildFormatException();
        }

        private static IEnumerable<EntityType> GenerateEntityTypeEnumerable(IEnumerable<JToken> flattenedObjects, string parentName)
        {
            // A root such as [{}] has no descendants and is reported as an empty root.
            if (!flattenedObjects.Any())
            {
                throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_EmptyRootElement)
                    .WithNodeName(parentName)
                    .BuildFormatException();
            }

            // The grouping key is the owner name from PropertyFilter. Objects held under the same
            // property name at different depths therefore merge into one type. This query is
            // deferred and is re-run each time jObjects is used below.
            var jObjects = flattenedObjects
                .OfType<JProperty>()
                .GroupBy(property => PropertyFilter(property, parentName));

            // A type is flagged when one of its own properties has the type's name, for example
            // {"node":{"node":1}}. Such types get a "ClrType" suffix, because C# does not allow a
            // member to share the name of its enclosing type.
            var selfReferencingObjectsNames = jObjects
                .Where(propertyGroup => propertyGroup.Any(property => property.Name == propertyGroup.Key))
                .Select(propertyGroup => propertyGroup.Key);

            // A name with no property group maps to object. For example, "meta":{} has no
            // properties, so it yields no group. Any other name becomes the identifier-safe type
            // name, with the same "ClrType" suffix rule applied.
            Func<string, EntityTypeReference> getTypeName = objectName => !jObjects.Any(propertyGroup => propertyGroup.Key == objectName)
                ? typeof(object)
                : EntityHelpers.EnsureValidCSharpIdentifier(selfReferencingObjectsNames.Any(flaggedObjectName => flaggedObjectName == objectName) ? objectName + "ClrType" : objectName);

            foreach (var obj in jObjects)
            {
                // Properties are grouped by name, so samples from several objects, such as array
                // elements, merge into one member. ToArray below materializes the result.
                var properties = obj
                    .GroupBy(property => property.Name)
                    .Select(propertyGroup => GenerateEntityProperties(propertyGroup, getTypeName));

                var name = selfReferencingObjectsNames.Any(flaggedObjectName => flaggedObjectName == obj.Key) ? obj.Key + "ClrType" : obj.Key;
                // The root type keeps the bundle name exactly as given. Every other name is made
                // identifier-safe, including a root name that gained the "ClrType" suffix.
                if (name != parentName)
                {
                    name = EntityHelpers.EnsureValidCSharpIdentifier(name);
                }

                yield return new EntityType
                {
                    Name = name,
                    Properties = properties.ToArray()
                };
            }
        }

        private static EntityProperty GenerateEntityProperties(IGrouping<string, JProperty> propertyGroup, Func<string, EntityTypeReference> getTypeName)
        {
            var isCollection = false;

            // If any sample of a property is an array, all of its samples must be arrays. For
            // example, "tags":["a"] in one element and "tags":"a" in another is a conflict.
            if (propertyGroup.Any(property => property.Value.Type == JTokenType.Array))
            {
                isCollection = true;

                foreach (var property in propertyGroup)
                {
                    if (property.Value.Type != JTokenType.Array)
                    {
                        throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_PropertyConflictingTypes)
                            .WithNodeName(property.Name)
                            .WithNodePath(property.Path)
                            .WithNodeTypes(property.Type.ToString(), JTokenType.Array.ToString())
                            .BuildFormatException();
                    }
                }
            }

            // Null and undefined samples are dropped. So "a":null in one element and "a":1 in
            // another still yield int?.
            var propertyTypes = propertyGroup
                .Select(GetJPropertyType)
                .Where(propertyType => propertyType != JTokenType.Null && propertyType != JTokenType.Undefined)
                .Distinct();

            var typesCount = propertyTypes.Count();
            var firstProperty = propertyGroup.First();

            // When every sample is null or an empty array, nothing is known about the property and
            // it becomes object. A property seen only as [] is still flagged as a collection.
            if (typesCount == 0)
            {
                var adjustedName = EntityHelpers.EnsureValidCSharpIdentifier(propertyGroup.Key);

                return new EntityProperty
                {
                    Name = adjustedName,
                    IsCollection = isCollection,
                    Type = typeof(object),
                    Attributes = EntityHelpers.AddPropertyAttributes(propertyGroup.Key, false)
                };
            }
            else if (typesCount == 1)
            {
                var adjustedName = EntityHelpers.EnsureValidCSharpIdentifier(propertyGroup.Key);

                return new EntityProperty
                {
                    Name = adjustedName,
                    IsCollection = isCollection,
                    Type = GetPropertyTypeReference(propertyTypes.First(), propertyGroup.Key, getTypeName),
                    Attributes = EntityHelpers.AddPropertyAttributes(propertyGroup.Key, false)
                };
            }
            else
            {
                // Two distinct token types conflict. Integer and Float count as distinct, so
                // samples 1 and 1.5 for the same property throw.
                throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_PropertyConflictingTypes)
                    .WithNodeName(firstProperty.Name)
                    .WithNodePath(firstProperty.Path)
                    .WithNodeTypes(propertyTypes.Select(type => type.ToString()).ToArray())
                    .BuildFormatException();
            }
        }

        // As existing JSON types related to properties, null and undefined don't get returned by JTokenType. This function enhances
        // JTokenType by handling the other types.
        private static JTokenType GetJPropertyType(JProperty property)
        {
            // A property with no value token is treated as null.
            if (!property.HasValues)
            {
                return JTokenType.Null;
            }

            // Non-array values report their own token type, which is Null for a literal null.
            if (property.Value.Type != JTokenType.Array)
            {
                return property.Value.Type;
            }

            if (property.Value is JArray jArray)
            {
                // An empty array carries no element type and counts as null, so it does not
                // conflict with other samples.
                if (!jArray.HasValues)
                {
                    return JTokenType.Null;
                }

                // A uniform array reports its element type, so [1,2] gives Integer and [{"x":1}]
                // gives Object. Object routes the member to an inferred type.
                if (CheckJArrayUniform(jArray, property.Name))
                {
                    return jArray[0].Type;
                }
            }

            throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_PropertyTypeMismatch)
                .WithNodeName(property.Name)
                .WithNodePath(property.Path)
                .WithNodeTypes(property.Type.ToString())
                .BuildFormatException();
        }

        /// <summary>
        /// Finds the owner name by looking two levels up: from the property to its object to that
        /// object's parent. The root object has no grandparent and uses the bundle name. For
        /// {"address":{"city":"x"}}, "city" is grouped under "address". For {"items":[{"id":1}]},
        /// "id" is grouped under "items". An object inside a root array also uses the bundle name.
        /// Any other nesting throws.
        /// </summary>
        private static string PropertyFilter(JProperty property, string typeName)
        {
            var grandParent = property.Parent.Parent;

            switch (grandParent)
            {
                case null:
                    return typeName;

                case JProperty parentProperty:
                    return parentProperty.Name;

                case JArray _ when grandParent.Parent is JProperty arrayProperty:
                    return arrayProperty.Name;

                case JArray _ when grandParent.Parent == null:
                    return typeName;

                default:
                    throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_PropertyStructureNotSupported)
                        .WithNodeName(property.Name)
                        .WithNodePath(property.Path)
                        .WithNodeTypes(property.Type.ToString())
                        .BuildFormatException();
            }
        }

        /// <summary>
        /// Object or array members get a type named after the property itself, matching the group
        /// keys produced by PropertyFilter. Value types are mapped to nullable CLR types, so an
        /// absent or null sample still fits.
        /// </summary>
        private static EntityTypeReference GetPropertyTypeReference(JTokenType type, string propertyName, Func<string, EntityTypeReference> getTypeName)
        {
            switch (type)
            {
                case JTokenType.Object:
                case JTokenType.Array:
                    return getTypeName(propertyName);

                case JTokenType.Integer:
                    return typeof(Nullable<int>);

                case JTokenType.Float:
                    return typeof(Nullable<double>);

                case JTokenType.String:
                    return typeof(string);

                case JTokenType.Boolean:
                    return typeof(Nullable<bool>);

                case JTokenType.Null:
                case JTokenType.Undefined:
                    // We have no other information about the Property, so we use object
                    return typeof(object);

                // Json.NET's default date parsing turns ISO-like date strings into Date tokens.
                // Such strings map to DateTime? and conflict with plain strings under the same
                // property.
                case JTokenType.Date:
                    return typeof(Nullable<DateTime>);

                case JTokenType.Raw:
                    return typeof(string);

                case JTokenType.Bytes:
                    return typeof(Nullable<byte>[]);

                case JTokenType.Guid:
                    return typeof(Nullable<Guid>);

                case JTokenType.Uri:
                    return typeof(Uri);

                case JTokenType.TimeSpan:
                    return typeof(Nullable<TimeSpan>);

                default:
                    throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_PropertyUnknownType)
                        .WithNodeName(propertyName)
                        .WithNodeTypes(type.ToString())
                        .BuildFormatException();
            }
        }

        /// <summary>
        /// Every element must have the first element's token type, and nested arrays are rejected.
        /// The method returns true or throws. For example, [1,"a"] and [1,null] both throw as not
        /// uniform, and [[1]] throws as nested.
        /// </summary>
        private static bool CheckJArrayUniform(JArray jArray, string propertyName)
        {
            var firstType = jArray[0].Type;
            return jArray.All(property =>
            {
                if (property?.Type is JTokenType type)
                {
                    if (type == JTokenType.Array)
                    {
                        throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_PropertyNestedArrays)
                            .WithNodeName(propertyName)
                            .WithNodePath(property.Path)
                            .WithNodeTypes(JTokenType.Array.ToString())
                            .BuildFormatException();
                    }

                    if (type != firstType)
                    {
                        throw new EntitiesBundleFactoryExceptionBuilder(ViewModelResources.EntitiesBundleFactory_PropertyArrayNotUniform)
                            .WithNodeName(propertyName)
                            .WithNodePath(jArray.Path)
                            .WithNodeTypes(property.Type.ToString(), firstType.ToString())
                            .BuildFormatException();
                    }
                }

                return true;
            });
        }
    }
}
