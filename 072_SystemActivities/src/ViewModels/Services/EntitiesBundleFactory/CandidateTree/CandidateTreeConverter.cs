/*
 * Turns a JSON schema into a tree of candidate nodes. Object schemas with properties become
 * CandidateObject, arrays collapse into their item schema, and primitive types become a
 * CandidateValue carrying a CLR type. ConvertRootSchemaToCandidate must be called first: it builds
 * a lookup of every local $ref pointer that resolves, and recursion follows references only when
 * that lookup is non-empty. While following references, it tracks the referenced schemas on the
 * current path to stop cycles.
 */
using System.Activities.ViewModels.Services.EntitiesBundleFactory.Helpers;
using Newtonsoft.Json.Linq;

namespace System.Activities.ViewModels.Services.EntitiesBundleFactory.CandidateTree;

internal class CandidateTreeConverter
{
    /// <summary>
    /// JSONPath recursive descent that finds every '$ref' value at any depth of the schema.
    /// </summary>
    private const string QueryPathRefKeyword = "$..['$ref']";
    private bool _checkForRefs;
    /// <summary>
    /// Referenced schemas being expanded on the current recursion path; each entry is removed when
    /// its branch returns, so sibling properties can still reuse the same definition.
    /// </summary>
    private HashSet<JObject>? _visitedSchemas;
    private Dictionary<string, JObject>? _referenceLookupTable;

    /// <summary>
    /// Converts a json schema document into internal type system candidates.
    /// </summary>
    /// <param name="rootSchema">A (sub)schema object.</param>
    /// <param name="name">The current schema name (i.e. object solution) used in case of nameless objects.</param>
    public CandidateNode ConvertRootSchemaToCandidate(JObject rootSchema, string name)
    {
        // A null root becomes a value typed as object, since 'null' falls through to the default
        // mapping.
        if (rootSchema is null)
            return ConvertSchemaToCandidateValue("null");

        // Keeps only pointers into this document (starting with '#' or '/'), drops duplicates,
        // then drops pointers that FindSchema cannot resolve to an object, so such references are
        // later handled by the referencing schema's own type.
        _referenceLookupTable = rootSchema.SelectTokens(QueryPathRefKeyword)
                                         ?.OfType<JValue>()
                                         .Select(reference => reference.Value<string>())
                                         .Distinct()
                                         .Where(jsonPointer => !string.IsNullOrEmpty(jsonPointer) && (jsonPointer.StartsWith('#') || jsonPointer.StartsWith('/')))
                                         .Select(jsonPointer => (jsonPointer!, JTokenExtensions.FindSchema(rootSchema, jsonPointer)))
                                         .Where(pair => pair.Item2 is not null)
                                         .ToDictionary(pair => pair.Item1, pair => pair.Item2!);
        // Reference resolution is switched on only when at least one pointer resolved; otherwise
        // $ref keywords are not followed during recursion.
        if (_referenceLookupTable is { Count: > 0 })
        {
            _checkForRefs = true;
            _visitedSchemas = [];
        }

        return ConvertSchemaToCandidate(rootSchema, name);
    }

    /// <summary>
    /// Order of checks: a resolvable $ref first, then object, then array, and anything else as a
    /// primitive value.
    /// </summary>
    private CandidateNode ConvertSchemaToCandidate(JObject schema, string name)
    {
        if (schema is null)
            return ConvertSchemaToCandidateValue("object");

        // The reference string must match a lookup key exactly as written, e.g.
        // "#/definitions/Address".
        if (_checkForRefs && schema.TryGetRef(out var reference)
                          && _referenceLookupTable!.TryGetValue(reference, out var referencedSchema))
        {
            // A schema already on the current path means a cycle, e.g. a Node definition whose
            // child refers back to Node; the repeat becomes an object-typed value instead of
            // recursing forever.
            if (!_visitedSchemas!.Add(referencedSchema))
                return ConvertSchemaToCandidateValue("null");
            try
            {
                // Within a subschema object that happens to have schema definitions referenced at the same level,
                // reference lookups will lose the details of the referencing construct in contrast with top-level schema.
                // For example, using the parent property name (referencing schema) will help
                // generate more adequate names for referenced objects.
                return ConvertSchemaToCandidate(referencedSchema, (referencedSchema.Parent as JProperty)?.Name ?? name);
            }
            finally
            {
                // Removing in finally unwinds the path even when conversion throws.
                _visitedSchemas.Remove(referencedSchema);
            }
        }

        var schemaType = schema.GetSchemaType();

        if (schemaType == "object")
            return ConvertSchemaToCandidateObject(schema, name);

        // Arrays are not wrapped: the result is the item's candidate, and the caller records
        // collection-ness separately. An array without a non-empty object items schema becomes an
        // object-typed value.
        if (schemaType == "array")
        {
            if (!schema.TryGetSchemaItems(out var itemsSchema))
                return ConvertSchemaToCandidateValue("null");

            return ConvertSchemaToCandidate(itemsSchema, name);
        }

        // Any other type, including 'undefined', is mapped by ConvertSchemaTypeToClrType.
        return ConvertSchemaToCandidateValue(schemaType);
    }

    private CandidateNode ConvertSchemaToCandidateObject(JObject schema, string objectName)
    {
        // A schema whose resource-kind extension keyword equals "JobAttachment" becomes a
        // resource-interface value, even if it declares properties.
        if (schema["x-uipath-resource-kind"] is JValue { Value: string resourceType } && resourceType == "JobAttachment")
            return new CandidateValue { Type = typeof(UiPath.Platform.ResourceHandling.IResource) };

        var properties = GetPropertiesFromSchema(schema);

        // An object schema without properties yields an object-typed value; otherwise the object
        // takes the supplied name, e.g. the property name or the referenced definition's name.
        return properties is null || properties.Length == 0
            ? ConvertSchemaToCandidateValue("object")
            : new CandidateObject { Name = objectName, Properties = properties };
    }

    private CandidateProperty[] GetPropertiesFromSchema(JObject objectSchema)
    {
        var requiredProps = objectSchema.GetRequired();

        // Sorting by name makes the property order, and so the CandidateObject hash, independent
        // of the order in the JSON.
        return objectSchema
               .GetSchemaProperties()
               .OrderBy(p => p.Name)
               .Select(property => {
                                       var propertyName = property.Name;

                                       var isCollection = false;
                                       CandidateNode? candidateNode = null;

                                       // Only a non-empty object schema is converted; an empty {}
                                       // or a non-object value leaves the node null, so it becomes
                                       // an object-typed value below and IsCollection stays false.
                                       if (property.Value is JObject { Count: > 0 } propertyValueSchema)
                                       {
                                           // Only the property's own type keyword counts here; a
                                           // type reached through $ref is not consulted.
                                           isCollection = propertyValueSchema.GetSchemaType() == "array";
                                           candidateNode = ConvertSchemaToCandidate(propertyValueSchema, propertyName);
                                       }

                                       return new CandidateProperty
                                              {
                                                  Name = propertyName,
                                                  IsRequired = requiredProps.Contains(propertyName),
                                                  IsCollection = isCollection,
                                                  Value = candidateNode ?? ConvertSchemaToCandidateValue("null")
                                              };
                                   })
               .ToArray();
    }

    /// <summary>
    /// Maps a schema type name straight to a value candidate, e.g. "integer" gives int and "number"
    /// gives double.
    /// </summary>
    public static CandidateValue ConvertSchemaToCandidateValue(string type) => new() { Type = ConvertSchemaTypeToClrType(type) };

    /// <summary>
    /// Unlisted names such as "null", "undefined", "object" or "array" map to object, so this never
    /// returns null.
    /// </summary>
    private static Type? ConvertSchemaTypeToClrType(string type) => type switch
    {
        "string" => typeof(string),
        "boolean" => typeof(bool),
        "integer" => typeof(int),
        "number" => typeof(double),
        _ => typeof(object) // Undefined or object.
    };
}
