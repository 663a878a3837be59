using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Project.Extensions
{
    public static class TypeNameExtensions
    {
        private static readonly Dictionary<Type, (string CSharp, string VisualBasic)> Keywords = new()
        {
            { typeof(object), ("object", "Object") },
            { typeof(string), ("string", "String") },
            { typeof(bool), ("bool", "Boolean") },
            { typeof(char), ("char", "Char") },
            { typeof(byte), ("byte", "Byte") },
            { typeof(sbyte), ("sbyte", "SByte") },
            { typeof(short), ("short", "Short") },
            { typeof(ushort), ("ushort", "UShort") },
            { typeof(int), ("int", "Integer") },
            { typeof(uint), ("uint", "UInteger") },
            { typeof(long), ("long", "Long") },
            { typeof(ulong), ("ulong", "ULong") },
            { typeof(float), ("float", "Single") },
            { typeof(double), ("double", "Double") },
            { typeof(decimal), ("decimal", "Decimal") },
            { typeof(DateTime), ("System.DateTime", "Date") },
        };

        /// <summary>
        /// The type as the language writes it in code: keywords for the built-in types, namespace and
        /// containing types otherwise, generic arguments and arrays in the language's syntax. An
        /// unknown (null) type is written as object.
        /// </summary>
        public static string GetFriendlyTypeName(this Type type, ExpressionLanguage language)
        {
            var isCSharp = language == ExpressionLanguage.CSharp;
            if (type == null)
            {
                type = typeof(object);
            }

            if (Keywords.TryGetValue(type, out var keyword))
            {
                return isCSharp ? keyword.CSharp : keyword.VisualBasic;
            }

            if (type.IsArray)
            {
                var commas = new string(',', type.GetArrayRank() - 1);
                return type.GetElementType().GetFriendlyTypeName(language) + (isCSharp ? $"[{commas}]" : $"({commas})");
            }

            if (type.IsGenericParameter)
            {
                return type.Name;
            }

            var outerArguments = type.IsNested ? type.DeclaringType.GetGenericArguments().Length : 0;
            var declaringType = outerArguments > 0 && type.IsConstructedGenericType
                ? type.DeclaringType.MakeGenericType(type.GetGenericArguments().Take(outerArguments).ToArray())
                : type.DeclaringType;
            var name = type.IsNested
                ? declaringType.GetFriendlyTypeName(language) + "." + type.Name
                : type.Namespace == null ? type.Name : type.Namespace + "." + type.Name;
            var tick = name.IndexOf('`', name.LastIndexOf('.') + 1);
            if (tick < 0)
            {
                return name;
            }

            // Only the arguments that this type adds to its containing type's are written after it.
            var arguments = type.GetGenericArguments()
                                .Skip(outerArguments)
                                .Select(argument => argument.GetFriendlyTypeName(language));
            return isCSharp
                ? $"{name.Substring(0, tick)}<{string.Join(", ", arguments)}>"
                : $"{name.Substring(0, tick)}(Of {string.Join(", ", arguments)})";
        }
    }
}
