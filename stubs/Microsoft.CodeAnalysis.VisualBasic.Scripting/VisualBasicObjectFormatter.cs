// Stand-in for the Visual Basic scripting formatter: writes a type's name as Visual Basic source
// writes it (keywords for the built-in types, "(Of ...)" for type arguments, "()" for arrays).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.CodeAnalysis.VisualBasic.Scripting.Hosting
{
    public static class VisualBasicObjectFormatter
    {
        private static readonly Dictionary<Type, string> Keywords = new()
        {
            [typeof(bool)] = "Boolean", [typeof(byte)] = "Byte", [typeof(sbyte)] = "SByte",
            [typeof(char)] = "Char", [typeof(short)] = "Short", [typeof(ushort)] = "UShort",
            [typeof(int)] = "Integer", [typeof(uint)] = "UInteger", [typeof(long)] = "Long",
            [typeof(ulong)] = "ULong", [typeof(float)] = "Single", [typeof(double)] = "Double",
            [typeof(decimal)] = "Decimal", [typeof(string)] = "String", [typeof(object)] = "Object",
            [typeof(DateTime)] = "Date",
        };

        public static string FormatTypeName(Type type)
        {
            ArgumentNullException.ThrowIfNull(type);
            if (Keywords.TryGetValue(type, out var keyword)) return keyword;
            if (type.IsArray) return FormatTypeName(type.GetElementType()) + "(" + new string(',', type.GetArrayRank() - 1) + ")";
            if (Nullable.GetUnderlyingType(type) is { } underlying) return FormatTypeName(underlying) + "?";
            if (type.IsGenericParameter) return type.Name;

            var prefix = type.IsNested ? FormatTypeName(type.DeclaringType) + "." : string.IsNullOrEmpty(type.Namespace) ? "" : type.Namespace + ".";
            var name = type.Name;
            var tick = name.IndexOf('`');
            if (tick < 0) return prefix + name;

            // A nested type's own arguments are the ones its declaring type does not already hold.
            var arguments = type.GetGenericArguments().Skip(type.IsNested ? type.DeclaringType.GetGenericArguments().Length : 0);
            return prefix + name.Substring(0, tick) + "(Of " + string.Join(", ", arguments.Select(FormatTypeName)) + ")";
        }
    }
}
