/*
 * Reflection helpers: checking whether a type or any of its base types matches an open generic
 * class or implements an open generic interface, removing the arity suffix from a type name, and
 * producing a type's default value.
 */
namespace UiPath.Shared.Extensions;

internal static class TypeExtensions
{
    public static bool IsSubclassOfRawGeneric(this Type toCheck, Type generic)
    {
        while (toCheck is not null && toCheck != typeof(object))
        {
            // The comparison uses open definitions, so List<int> matches List<>; the starting type
            // itself is checked, and the walk stops before object.
            var current = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
            if (generic.IsInterface)
            {
                var interfaces = current.GetInterfaces()
                    .Where(t => t.IsGenericType);

                foreach (var intf in interfaces)
                {
                    if (generic == intf.GetGenericTypeDefinition())
                    {
                        return true;
                    }
                }
            }
            else if (generic == current)
            {
                return true;
            }

            toCheck = toCheck.BaseType;
        }

        return false;
    }

    public static string GetNameWithoutGeneric(this Type t)
    {
        var name = t.Name;
        // For example, "Dictionary`2" becomes "Dictionary"; names without a backtick are returned
        // unchanged.
        var index = name.IndexOf('`');

        return index == -1 ? name : name[0..index];
    }

    public static bool TryGetDefaultValue(this Type t, out object defaultValue)
    {
        defaultValue = null;
        try
        {
            // Reference types yield null and true; any exception from Activator leaves null and
            // returns false.
            defaultValue = t.IsValueType ? Activator.CreateInstance(t) : null;
            return true;
        }
        catch
        {
            // The type might not have a parameterless constructor
            return false;
        }
    }
}
