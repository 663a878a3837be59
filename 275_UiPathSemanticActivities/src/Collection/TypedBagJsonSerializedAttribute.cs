using System.Reflection;

namespace UiPath.Semantic.Activities.Collection;

/// <summary>
/// Marks the annotated type as JSON serializable within a typed bag.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
internal class TypedBagJsonSerializedAttribute : Attribute
{
    /// <summary>
    /// Filled once on first lookup; because emptiness is the only check, assemblies loaded later
    /// are never scanned, and with no decorated types the scan repeats on every call.
    /// </summary>
    private static readonly Dictionary<Type, TypedBagJsonSerializedAttribute> sDecoratedTypes = new();

    public TypedBagJsonSerializedAttribute(string typeName = null)
    {
        TypeName = typeName;
    }

    /// <summary>
    /// Gets or sets the serialization name of the type.
    /// </summary>
    public string TypeName { get; set; }

    /// <summary>
    /// Gets the <see cref="Type"/> marked as <see cref="TypedBagJsonSerializedAttribute"/> that has the provided type name.
    /// </summary>
    /// <param name="typeName">The type name.</param>
    /// <returns>The type if it was found, <see langword="null"/> otherwise.</returns>
    public static Type GetTypeByName(string typeName)
    {
        // Lookup always scans every loaded assembly, never a chosen set.
        if (sDecoratedTypes.Count == 0)
        {
            FillCache(null);
        }

        foreach (var kvp in sDecoratedTypes)
        {
            // Matching ignores case; when two types share a name, the first one found in
            // dictionary order wins.
            if (string.Equals(kvp.Value.TypeName ?? kvp.Key.Name, typeName, StringComparison.OrdinalIgnoreCase))
            {
                return kvp.Key;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets all the <see cref="Type"/> marked as <see cref="TypedBagJsonSerializedAttribute"/>.
    /// </summary>
    /// <param name="assemblies">The assemblies where the types are to be extracted from. If <see langword="null"/> uses <c>AppDomain.CurrentDomain.GetAssemblies()</c>.</param>
    /// <returns>An enumerator for all the <see cref="Type"/> marked as <see cref="TypedBagJsonSerializedAttribute"/>.</returns>
    public static IEnumerable<Type> GetDecoratedTypes(Assembly[] assemblies = null)
    {
        if (sDecoratedTypes.Count == 0)
        {
            // The assemblies argument applies only when the cache is empty; later calls return the
            // cached set and ignore it.
            FillCache(assemblies);
        }

        foreach (var type in sDecoratedTypes.Keys)
        {
            yield return type;
        }
    }

    private static void FillCache(Assembly[] assemblies)
    {
        assemblies ??= AppDomain.CurrentDomain.GetAssemblies();
        foreach (var assembly in assemblies)
        {
            // GetTypes throws ReflectionTypeLoadException if any type in the assembly fails to
            // load; the types that did load are still scanned.
            Type[] assemblyTypes;
            try
            {
                assemblyTypes = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                assemblyTypes = ex.Types;
            }

            foreach (var assemblyType in assemblyTypes)
            {
                if (assemblyType?.GetCustomAttribute<TypedBagJsonSerializedAttribute>() is { } attribute)
                {
                    sDecoratedTypes[assemblyType] = attribute;
                }
            }
        }
    }
}
