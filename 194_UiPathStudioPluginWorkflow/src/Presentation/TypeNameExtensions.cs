using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.Presentation;

/// <summary>Type names as a property's label shows them.</summary>
public static class TypeNameExtensions
{
    /// <summary>
    /// The short name without the arity suffix, with its type arguments: List`1 of String gives
    /// "List&lt;String&gt;"; names are not namespace-qualified.
    /// </summary>
    public static string FriendlyName(this Type type)
    {
        if (!type.IsGenericType)
        {
            return type.Name;
        }

        var name = type.Name;
        var index = name.IndexOf('`');
        if (index > 0)
        {
            name = name.Substring(0, index);
        }

        return $"{name}<{string.Join(",", type.GetGenericArguments().Select(FriendlyName))}>";
    }
}
