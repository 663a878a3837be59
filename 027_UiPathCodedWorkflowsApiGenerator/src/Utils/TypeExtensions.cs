/*
 * Maps reflection types to C# source text and classifies workflow argument and design property
 * types. ToCSharpTypeSyntax registers the type with the context, unwraps InArgument types, and
 * renders keyword aliases, nullable shorthand and generic argument lists. It relies on
 * ResolveClrTypeName, which falls back to a namespace-qualified name when a simple name is shared
 * among the loaded assemblies' exported types or the type is nested. The predicates and
 * GetDirectionOfParameter decide how a property becomes a method parameter.
 */
using System;
using System.Activities.DesignViewModels;
using System.Activities;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using UiPath.CodedWorkflowsApiGenerator.Interfaces;

namespace UiPath.CodedWorkflowsApiGenerator.Utils
{
    public static class TypeExtensions
    {
        private const string ObjectTypeAlias = "object";
        private const string NullableTypeAlias = "?";
        private const string NullableTypeName = "Nullable";

        /// <summary>
        /// The table is keyed by CLR simple name, so lookups use Type.Name with any arity suffix
        /// removed; the static constructor adds an array entry for each pair, e.g. "Int32[]" to
        /// "int[]".
        /// </summary>
        private static readonly Dictionary<string, string> TypeAliases =
            new Dictionary<string, string>
            {
                { nameof(Object), ObjectTypeAlias },
                { nameof(String), "string" },
                { nameof(Decimal), "decimal" },
                { nameof(Boolean), "bool" },
                { nameof(Char), "char" },
                { nameof(Int64), "long" },
                { nameof(Int32), "int" },
                { nameof(Int16), "short" },
                { nameof(Byte), "byte" },
                { nameof(Double), "double" },
                { nameof(Single), "float" }
            };

        static TypeExtensions()
        {
            // The pairs are copied into an immutable array first, because adding to a Dictionary
            // while enumerating it throws InvalidOperationException.
            var kvPairs = TypeAliases
                .Select(x => x)
                .ToImmutableArray();

            foreach (var kvPair in kvPairs)
            {
                TypeAliases.Add(kvPair.Key + "[]", kvPair.Value + "[]");
            }
        }

        public static string ToCSharpTypeSyntax(this Type type, IApiServiceGeneratorContext context)
        {
            // The type passed in is registered before any unwrapping, so for an InArgument type it
            // is the wrapper that is registered at this level.
            context.AddReference(type);

            // An InArgument-based type is replaced by its first generic argument, so
            // InArgument<Int32> renders as "int". A non-generic one is resolved by name, and a
            // type named InArgument becomes "object".
            if (type.IsGenericInArgument())
            {
                if (type.GetGenericArguments().Length == 0)
                {
                    return ResolveClrTypeName(type, context.LoadedAssemblies);
                }

                type = type.GetGenericArguments().First();
            }
            if (type.GetGenericArguments().Length == 0)
            {
                return ResolveClrTypeName(type, context.LoadedAssemblies);
            }
            var args = type.GetGenericArguments();
            // Nullable<T> is written with the ? suffix, e.g. Nullable<Int32> gives "int?".
            if (ResolveClrTypeName(type, context.LoadedAssemblies) == NullableTypeName)
            {
                return string.Join(",", args.Select(t => t.ToCSharpTypeSyntax(context))) + NullableTypeAlias;
            }

            // Other generic types recurse into each argument and join the results with commas and
            // no space, e.g. Dictionary<String,Int32> gives "Dictionary<string,int>".
            return (ResolveClrTypeName(type, context.LoadedAssemblies) +
                "<" +
                string.Join(",", args.Select(t => t.ToCSharpTypeSyntax(context))) +
                ">");
        }

        public static bool CanMapToRefParameter(this Type propertyType)
        {
            return
                propertyType.IsAssignableTo(typeof(DesignInOutArgument)) ||
                (propertyType.IsGenericType &&
                propertyType.GetGenericTypeDefinition() == typeof(DesignInOutArgument<>));
        }

        public static bool CanMapToOutParameter(this Type propertyType)
        {
            return
                propertyType.IsAssignableTo(typeof(DesignOutArgument)) ||
                (propertyType.IsGenericType &&
                propertyType.GetGenericTypeDefinition() == typeof(DesignOutArgument<>));
        }

        /// <summary>
        /// Only the first generic argument is inspected, and the result is true only when that
        /// argument is an enum. A non-generic type has an empty GenericTypeArguments array, falls
        /// back to object and returns false.
        /// </summary>
        public static bool CanAssignDefault(this Type propertyType)
        {
            var type = propertyType.GenericTypeArguments?.FirstOrDefault() ?? typeof(object);
            return type.IsEnum;
        }

        public static bool IsGenericInArgument(this Type propertyType)
        {
            return
                propertyType.IsAssignableTo(typeof(InArgument)) ||
                (propertyType.IsGenericType &&
                propertyType.GetGenericTypeDefinition() == typeof(InArgument<>));
        }

        public static bool IsGenericOutArgument(this Type propertyType)
        {
            return
                propertyType.IsAssignableTo(typeof(OutArgument)) ||
                (propertyType.IsGenericType &&
                propertyType.GetGenericTypeDefinition() == typeof(OutArgument<>));
        }

        public static bool IsGenericInOutArgument(this Type propertyType)
        {
            return
                propertyType.IsAssignableTo(typeof(InOutArgument)) ||
                (propertyType.IsGenericType &&
                propertyType.GetGenericTypeDefinition() == typeof(InOutArgument<>));
        }

        public static bool IsProperty(this Type propertyType)
        {
            if (propertyType.IsAssignableTo(typeof(DesignProperty)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// InOut is tested before Out, so a type matching both maps to InOut; anything matching
        /// neither, including InArgument types, is In.
        /// </summary>
        public static ArgumentDirection GetDirectionOfParameter(this Type propertyType)
        {
            if (propertyType.CanMapToRefParameter())
            {
                return ArgumentDirection.InOut;
            }
            if (propertyType.CanMapToOutParameter())
            {
                return ArgumentDirection.Out;
            }
            return ArgumentDirection.In;
        }

        /// <summary>
        /// Example: "List`1" is cut to "List", and "Int32" becomes "int" through the alias table.
        /// </summary>
        private static string ResolveClrTypeName(this Type type, Assembly[] loadedAssemblies)
        {
            string actualTypeName = type.Name;
            if (actualTypeName.Contains('`'))
            {
                actualTypeName = actualTypeName.Substring(0, actualTypeName.IndexOf("`"));
            }

            string beautifiedTypeName = BeautifyTypeName(actualTypeName);
            if (beautifiedTypeName == nameof(InArgument))
            {
                return ObjectTypeAlias;
            }

            // If more than one exported type across the loaded assemblies has this simple name, or
            // the type is nested, the name becomes the part of AssemblyQualifiedName before the
            // first comma with '+' turned to '.'. For example, nested Outer+Inner in namespace N
            // gives "N.Outer.Inner", and any alias is dropped.
            var countMatchingTypeNames = loadedAssemblies
                .SelectMany(a => a.GetExportedTypes())
                .Count(t => t.Name == beautifiedTypeName);
            bool isNestedClass = type.DeclaringType != null;
            if (countMatchingTypeNames > 1 || isNestedClass)
            {
                beautifiedTypeName = type.AssemblyQualifiedName
                    .Split(',')[0]
                    .Replace('+', '.');
            }

            return beautifiedTypeName;
        }

        private static string BeautifyTypeName(string typeName)
        {
            if (TypeAliases.TryGetValue(typeName, out string alias))
            {
                return alias;
            }

            return typeName;
        }
    }
}
