using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace UiPath.WorkflowProcessor.Common.Preprocessing
{
    /// <summary>
    /// Resolves a C# type name as written in source (keywords, nullables, arrays, generics, tuples, names
    /// qualified or not) to a loaded type, trying the given namespaces for unqualified names.
    /// </summary>
    public static class TypeResolver
    {
        /// <summary>
        /// Returns the type, or <see cref="object"/> when no loaded assembly declares it.
        /// </summary>
        public static Type ResolveType(string typeName, IEnumerable<string> namespaces)
        {
            var usings = (namespaces ?? Enumerable.Empty<string>()).Where(n => !string.IsNullOrEmpty(n)).Distinct().ToList();
            return Resolve(SyntaxFactory.ParseTypeName(typeName), usings) ?? typeof(object);
        }

        private static Type Resolve(TypeSyntax syntax, IReadOnlyList<string> usings)
        {
            switch (syntax)
            {
                case PredefinedTypeSyntax predefined:
                    return PredefinedType(predefined.Keyword.Kind());
                case NullableTypeSyntax nullable:
                    var underlying = Resolve(nullable.ElementType, usings);
                    return underlying is { IsValueType: true } ? typeof(Nullable<>).MakeGenericType(underlying) : underlying;
                case ArrayTypeSyntax array:
                    var type = Resolve(array.ElementType, usings);
                    foreach (var rank in array.RankSpecifiers.Reverse())
                    {
                        type = type == null ? null : rank.Rank == 1 ? type.MakeArrayType() : type.MakeArrayType(rank.Rank);
                    }
                    return type;
                case TupleTypeSyntax tuple:
                    var elements = tuple.Elements.Select(e => Resolve(e.Type, usings)).ToArray();
                    return elements.Any(e => e == null) || elements.Length > 7 ? null
                        : Type.GetType($"System.ValueTuple`{elements.Length}")?.MakeGenericType(elements);
                case AliasQualifiedNameSyntax alias:
                    return Resolve(alias.Name, usings);
                case NameSyntax name:
                    return ResolveName(name, usings);
                default:
                    return null;
            }
        }

        private static Type ResolveName(NameSyntax name, IReadOnlyList<string> usings)
        {
            var parts = new List<SimpleNameSyntax>();
            for (var current = name; current != null;)
            {
                switch (current)
                {
                    case QualifiedNameSyntax qualified:
                        parts.Insert(0, qualified.Right);
                        current = qualified.Left;
                        break;
                    case SimpleNameSyntax simple:
                        parts.Insert(0, simple);
                        current = null;
                        break;
                    default:
                        return null;
                }
            }

            var typeArguments = new List<Type>();
            foreach (var generic in parts.OfType<GenericNameSyntax>())
            {
                foreach (var argument in generic.TypeArgumentList.Arguments)
                {
                    var resolved = Resolve(argument, usings);
                    if (resolved == null)
                    {
                        return null;
                    }
                    typeArguments.Add(resolved);
                }
            }

            var metadataName = string.Join(".", parts.Select(p => p is GenericNameSyntax g
                ? $"{g.Identifier.Text}`{g.TypeArgumentList.Arguments.Count}"
                : p.Identifier.Text));
            var candidates = new[] { metadataName }.Concat(usings.Select(u => $"{u}.{metadataName}"));
            var definition = candidates.Select(FindLoadedType).FirstOrDefault(t => t != null);
            if (definition == null)
            {
                return null;
            }

            return typeArguments.Count > 0 ? definition.MakeGenericType(typeArguments.ToArray()) : definition;
        }

        private static Type FindLoadedType(string fullName)
        {
            // Nested types: try the name with each of its last dots as a nesting separator.
            var names = new List<string> { fullName };
            for (var dot = fullName.LastIndexOf('.'); dot > 0; dot = fullName.LastIndexOf('.', dot - 1))
            {
                names.Add(fullName.Substring(0, dot) + "+" + fullName.Substring(dot + 1).Replace('.', '+'));
            }

            foreach (var candidate in names)
            {
                var type = Type.GetType(candidate, false);
                if (type != null)
                {
                    return type;
                }

                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(candidate, false);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }

            return null;
        }

        private static Type PredefinedType(SyntaxKind keyword) => keyword switch
        {
            SyntaxKind.BoolKeyword => typeof(bool),
            SyntaxKind.ByteKeyword => typeof(byte),
            SyntaxKind.SByteKeyword => typeof(sbyte),
            SyntaxKind.ShortKeyword => typeof(short),
            SyntaxKind.UShortKeyword => typeof(ushort),
            SyntaxKind.IntKeyword => typeof(int),
            SyntaxKind.UIntKeyword => typeof(uint),
            SyntaxKind.LongKeyword => typeof(long),
            SyntaxKind.ULongKeyword => typeof(ulong),
            SyntaxKind.FloatKeyword => typeof(float),
            SyntaxKind.DoubleKeyword => typeof(double),
            SyntaxKind.DecimalKeyword => typeof(decimal),
            SyntaxKind.CharKeyword => typeof(char),
            SyntaxKind.StringKeyword => typeof(string),
            SyntaxKind.ObjectKeyword => typeof(object),
            SyntaxKind.VoidKeyword => typeof(void),
            _ => null,
        };
    }
}
