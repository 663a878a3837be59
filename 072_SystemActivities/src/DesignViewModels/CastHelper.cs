/*
 * Converts a string to a type known only at run time. It closes the generic helper over that type
 * through reflection and casts through dynamic, which applies conversions defined from string.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace System.Activities.DesignViewModels;

[ExcludeFromCodeCoverage]
internal static class CastHelper
{
    private static readonly MethodInfo Factory = typeof(CastHelper).GetMethod(nameof(CastToObject), BindingFlags.Static | BindingFlags.NonPublic);

    private static T CastToObject<T>(string s)
    {
        // The dynamic cast binds at run time, so a target type with no conversion from string
        // throws, and Invoke wraps that in TargetInvocationException.
        return (T)(dynamic)s;
    }

    public static object Cast(string value, Type type)
    {
        var genericMethod = Factory.MakeGenericMethod(type);
        var parameters = new object[] { value };
        return genericMethod.Invoke(obj: null, parameters);
    }
}
