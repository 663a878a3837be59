using System.Collections.Generic;
using System.Text.Json;
using System.Text.RegularExpressions;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder.Handlers.Resources;

internal class ProjectResourceDefinitionAddHelper(UiPath.Solutions.Core.Abstractions.ISerializerProxy serializerProxy)
{
	/// <summary>
	/// Returns false with the existing resource when an equal one exists; otherwise adds, renaming
	/// on a clash.
	/// </summary>
	public (bool added, ResourceDefinition resourceDefinition) TryAddResourceToSolution(SolutionDefinition solution, EnhancedResourceDefinition resource)
	{
		// The regex is used to search for resources with names that look like {resourceName}_{&Number}
		// For example, if we have a resource with name "process" and we want to add another one,
		// we will search for resources with names like "process_"

		var sameNameRegex = new Regex("^" + Regex.Escape(resource.Name) + "(_\\d+)?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant, TimeSpan.FromMilliseconds(200));

		// Filtra risorse che iniziano con "process_" e hanno il nuovo elemento della stringa che è sicuramente un numero
		var sameResources = solution.Resources
			.Where((r) => sameNameRegex.IsMatch(r.Name) && r.Kind.Equals(resource.Kind, StringComparison.OrdinalIgnoreCase))
			.ToList();

		// Keeps the requested name before any renaming below.
		resource.OriginalName = resource.Name;

		if (sameResources.Count > 0)
		{

			HashSet<string> excludedProperties = resource.GetExcludedProperties();
			// Any matching resource with an equal spec, ignoring excluded properties, is reused
			// instead of adding a copy; all matches are checked before any rename.
			ResourceDefinition? equalResource = sameResources.FirstOrDefault((r) => CompareResourceSpecs(r, resource, excludedProperties));
			if (equalResource is not null)
			{
				return (false, equalResource);
			}
			// On an exact name clash the resource gets the next free "_N" suffix, as the solution's
			// own unique-name add gives it, and is added.
			if (sameResources.Any((r) => string.Equals(r.Name, resource.Name, StringComparison.OrdinalIgnoreCase)))
			{
				return (true, solution.AddResourceWithUniqueName(resource));
			}
		}

		solution.AddResource(resource);
		return (true, resource);
	}

	public bool CompareResourceSpecs(ResourceDefinition resource1, ResourceDefinition resource2, UiPath.Solutions.Core.Abstractions.ResourceMetadataVersion metadata)
	{
		// Extract reference/secret properties using LINQ
		var excludedProperties = metadata.Spec.Where(x => (x.IsAnyReferenceProperty && !x.IsFileReferenceProperty) || x.IsSecretProperty)
			.Select((x) => x.Property)
			.ToHashSet();

		return CompareResourceSpecs(resource1, resource2, excludedProperties);
	}
	public bool CompareResourceSpecs(ResourceDefinition resource1, ResourceDefinition resource2, HashSet<string> excludedProperties)
	{
		// Copies with case-insensitive keys so specs differing only in key case still match.
		var dict1 = new Dictionary<string, object>(resource1.Spec, StringComparer.OrdinalIgnoreCase);
		var dict2 = new Dictionary<string, object>(resource2.Spec, StringComparer.OrdinalIgnoreCase);

		return CompareDictionaries(dict1, dict2, excludedProperties);
	}

	public bool CompareDictionaries(Dictionary<string, object> dict1, Dictionary<string, object> dict2, HashSet<string> excludedProperties)
	{
		// Counts include excluded keys, so an extra excluded property still makes the specs
		// unequal.
		if (dict1.Count != dict2.Count)
		{
			return false;
		}

		foreach (var kvp in dict1)
		{
			if (excludedProperties.Contains(kvp.Key))
			{
				continue;
			}

			if (!dict2.TryGetValue(kvp.Key, out var val2))
			{
				return false;
			}

			if (!CompareValues(kvp.Value, val2, excludedProperties))
			{
				return false;
			}
		}

		return true;
	}

	public bool CompareValues(object? value1, object? value2, HashSet<string> excludedProperties)
	{
		if (value1 is null && value2 is null)
		{
			return true;
		}

		if (value1 is null || value2 is null)
		{
			return false;
		}

		JsonElement e1, e2;
		try
		{
			// A value that cannot be serialized makes the pair unequal instead of throwing.
			e1 = ToJsonElement(value1);
			e2 = ToJsonElement(value2);
		}
		catch
		{
			return false;
		}

		if (e1.ValueKind == JsonValueKind.Object && e2.ValueKind == JsonValueKind.Object)
		{
			var dict1 = Deserialize(e1.GetRawText());
			var dict2 = Deserialize(e2.GetRawText());
			return CompareDictionaries(dict1, dict2, excludedProperties);
		}

		if (e1.ValueKind == JsonValueKind.Array && e2.ValueKind == JsonValueKind.Array)
		{
			return CompareArrays(e1, e2, excludedProperties);
		}

		if (e1.ValueKind == JsonValueKind.String && e2.ValueKind == JsonValueKind.String)
		{
			// Strings are compared decoded, so differently escaped JSON text is still equal.
			return e1.GetString() == e2.GetString();
		}

		// Numbers and other literals compare as raw text, so 1 and 1.0 differ.
		return e1.GetRawText() == e2.GetRawText();
	}

	private static JsonElement ToJsonElement(object value)
	{
		if (value is JsonElement je)
		{
			return je;
		}

		return JsonSerializer.SerializeToElement(value, UiPath.Solutions.Core.Abstractions.AppJsonSerializerOptions.Default);
	}

	private bool CompareArrays(JsonElement array1, JsonElement array2, HashSet<string> excludedProperties)
	{
		if (array1.GetArrayLength() != array2.GetArrayLength())
		{
			return false;
		}

		for (int i = 0; i < array1.GetArrayLength(); i++)
		{
			// Arrays must match in order; the same items in another order are unequal.
			if (!CompareValues(array1[i], array2[i], excludedProperties))
			{
				return false;
			}
		}

		return true;
	}

	private Dictionary<string, object> Deserialize(string rawText)
	{
		var res = serializerProxy.Deserialize<Dictionary<string, object>>(rawText);
		if (res is null)
		{
			return [];
		}
		return new Dictionary<string, object>(res, StringComparer.OrdinalIgnoreCase);
	}
}
