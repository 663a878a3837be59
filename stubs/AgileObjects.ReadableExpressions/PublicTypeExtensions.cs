// Stand-in for the readable expressions library's type names: a type as C# source writes it
// (keywords for the built-in types, type arguments in angle brackets, "?" for nullable values,
// "[]" for arrays, declaring types before nested ones), without its namespace.
using System;
using System.Collections.Generic;
using System.Linq;

namespace AgileObjects.ReadableExpressions.Extensions
{
    public static class PublicTypeExtensions
    {
        private static readonly Dictionary<Type, string> Keywords = new()
        {
            [typeof(bool)] = "bool", [typeof(byte)] = "byte", [typeof(sbyte)] = "sbyte", [typeof(char)] = "char",
            [typeof(short)] = "short", [typeof(ushort)] = "ushort", [typeof(int)] = "int", [typeof(uint)] = "uint",
            [typeof(long)] = "long", [typeof(ulong)] = "ulong", [typeof(float)] = "float", [typeof(double)] = "double",
            [typeof(decimal)] = "decimal", [typeof(string)] = "string", [typeof(object)] = "object", [typeof(void)] = "void",
        };

        public static string GetFriendlyName(this Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (Keywords.TryGetValue(type, out var keyword)) return keyword;
            if (type.IsArray) return type.GetElementType().GetFriendlyName() + "[" + new string(',', type.GetArrayRank() - 1) + "]";
            if (Nullable.GetUnderlyingType(type) is { } underlying) return underlying.GetFriendlyName() + "?";
            if (type.IsGenericParameter) return type.Name;

            var arguments = type.GetGenericArguments();
            var outerCount = 0;
            var prefix = string.Empty;
            if (type.IsNested)
            {
                var declaring = type.DeclaringType;
                outerCount = declaring.GetGenericArguments().Length;
                var closedDeclaring = declaring.IsGenericTypeDefinition && !type.IsGenericTypeDefinition
                    ? declaring.MakeGenericType(arguments.Take(outerCount).ToArray())
                    : declaring;
                prefix = closedDeclaring.GetFriendlyName() + ".";
            }

            var name = type.Name;
            var tick = name.IndexOf('`');
            if (tick < 0) return prefix + name;
            var own = arguments.Skip(outerCount).Select(argument => argument.IsGenericParameter && type.IsGenericTypeDefinition ? argument.Name : argument.GetFriendlyName());
            return prefix + name.Substring(0, tick) + "<" + string.Join(", ", own) + ">";
        }
    }
}
