/*
 * Type helpers for activity graph checks: testing assignability, detecting Literal<T> expressions,
 * and unwrapping argument types to the type of value they carry.
 */
using System.Activities.Expressions;
using System.Activities.ViewModels.Utils;
using System.Linq;
using System.Linq.Expressions;

namespace System.Activities.DesignViewModels;

/// <summary>
/// Extensions for activites that simplify their graph validations
/// </summary>
public static class ActivityExtensions
{
    public static bool Is<T>(this Type type) => typeof(T).IsAssignableFrom(type);

    public static bool IsLiteral(this Type type) => type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Literal<>);

    public static bool IsLiteral(this ActivityWithResult expression) => expression != null && IsLiteral(expression.GetType());

    public static Type UnwrapArgumentType(this Type type, Type fallbackIfArgumentNotGeneric = null)
    {
        // An Argument type yields its first generic argument, e.g. InArgument<string> gives
        // string; a non-generic Argument subtype gives the fallback, or object if none is passed;
        // any other type, e.g. int, comes back unchanged.
        return type.Is<Argument>() ? type.IsGenericType ? type.GetGenericArguments().First() : fallbackIfArgumentNotGeneric ?? typeof(object) : type;
    }
}
