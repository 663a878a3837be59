/*
 * Reflection helpers that relate generic type definitions to concrete types, plus helpers for
 * expression languages and unused-reference diagnostics. TypesExtensionMethods maps common generic
 * collection interfaces to default implementations and finds the constructed generic type that an
 * implementation type exposes. It looks at the type itself, then its base classes, then its
 * interfaces. ExpressionUtilities maps language names to ExpressionLanguage and pulls reference
 * names out of diagnostics with the id UIP_UR.
 */
using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Threading;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.Utilities
{
    public static class TypesExtensionMethods
    {
        /// <summary>
        /// The result is an open generic definition, not a constructed type: IList&lt;int&gt; gives
        /// List&lt;&gt;, so callers must supply type arguments themselves. Non-generic types give
        /// null, and other generic types come back unchanged.
        /// </summary>
        public static Type? GetDefaultImplementationIfInterface(this Type t)
        {
            if (!t.IsGenericType)
            {
                return null;
            }

            if (t.GetGenericTypeDefinition() == typeof(IEnumerable<>) || t.GetGenericTypeDefinition() == typeof(IList<>))
            {
                return typeof(List<>);
            }

            if (t.GetGenericTypeDefinition() == typeof(IDictionary<,>))
            {
                return typeof(Dictionary<,>);
            }

            return t;
        }

        /// <summary>
        /// Cuts at the first backtick, so "System.Collections.Generic.List`1" becomes
        /// "System.Collections.Generic.List"; for a constructed type the bracketed type arguments
        /// after the backtick are dropped too.
        /// </summary>
        public static string GetNameWithoutGenericArity(this Type t)
        {
            string name = t.FullName;
            int num = name.IndexOf('`');
            if (num != -1)
            {
                return name.Substring(0, num);
            }

            return name;
        }

        /// <summary>
        /// Checks run in a fixed order and the first hit wins: exact definition match, then an
        /// already constructed type assignable from the implementation, then the base class chain,
        /// then the implemented interfaces.
        /// </summary>
        public static bool TryGetConstructedGenericTypeFor(this Type genericTypeDefinition, Type implementationType, out Type constructedGenericType)
        {
            constructedGenericType = null;
            if (genericTypeDefinition == null || implementationType == null || !genericTypeDefinition.IsGenericType)
            {
                return false;
            }
            if (IsGenericTypeDefinitionFor(genericTypeDefinition, implementationType))
            {
                constructedGenericType = implementationType;
                return true;
            }
            // For example, IEnumerable<int> with List<int> returns IEnumerable<int> itself.
            if (genericTypeDefinition.IsConstructedGenericType && genericTypeDefinition.IsAssignableFrom(implementationType))
            {
                constructedGenericType = genericTypeDefinition;
                return true;
            }
            if (genericTypeDefinition.TryGetConstructedGenericBaseTypeFor(implementationType, out Type constructedGenericType2))
            {
                constructedGenericType = constructedGenericType2;
                return true;
            }
            if (genericTypeDefinition.TryGetConstructedGenericInterfaceTypeFor(implementationType, out Type constructedGenericType3))
            {
                constructedGenericType = constructedGenericType3;
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for an open definition paired with a fully closed type of that definition,
        /// such as List&lt;&gt; with List&lt;int&gt;; List&lt;&gt; with List&lt;T&gt; is false
        /// because it still contains generic parameters.
        /// </summary>
        public static bool IsGenericTypeDefinitionFor(this Type genericTypeDefinition, Type constructedGenericType)
        {
            if (genericTypeDefinition != null && genericTypeDefinition.IsGenericTypeDefinition && constructedGenericType != null && constructedGenericType.IsConstructedGenericType && !constructedGenericType.ContainsGenericParameters)
            {
                return constructedGenericType.GetGenericTypeDefinition() == genericTypeDefinition;
            }
            return false;
        }

        public static bool TryGetConstructedGenericBaseTypeFor(this Type genericBaseTypeDefinition, Type implementationType, out Type constructedGenericBaseType)
        {
            constructedGenericBaseType = null;
            // Interface definitions are rejected here and left to the interface lookup, and a
            // class definition is never matched against a struct or the reverse.
            if (genericBaseTypeDefinition == null || implementationType == null || implementationType == typeof(object) || !genericBaseTypeDefinition.IsGenericTypeDefinition || genericBaseTypeDefinition.IsInterface || genericBaseTypeDefinition.IsClass != implementationType.IsClass)
            {
                return false;
            }
            // Starts at the base type, so the implementation type itself is not tested, and stops
            // before object.
            for (Type type = implementationType.BaseType; type != typeof(object); type = type.BaseType)
            {
                if (IsGenericTypeDefinitionFor(genericBaseTypeDefinition, type))
                {
                    constructedGenericBaseType = type;
                    return true;
                }
            }
            return false;
        }

        public static bool TryGetConstructedGenericInterfaceTypeFor(this Type genericInerfaceTypeDefinition, Type implementationType, out Type constructedGenericInterfaceType)
        {
            constructedGenericInterfaceType = null;
            // Only open interface definitions are searched; if several closed forms match, such as
            // IEnumerable<int> and IEnumerable<string>, the first one that GetInterfaces returns
            // is used, and that order is not defined.
            if (genericInerfaceTypeDefinition != null && genericInerfaceTypeDefinition.IsGenericTypeDefinition && genericInerfaceTypeDefinition.IsInterface)
            {
                Type[] implementedInterfaces = implementationType?.GetInterfaces();
                constructedGenericInterfaceType = implementedInterfaces?.FirstOrDefault((Type x) => IsGenericTypeDefinitionFor(genericInerfaceTypeDefinition, x));
            }
            return constructedGenericInterfaceType != null;
        }
    }

    public static class ExpressionUtilities
    {
        /// <summary>
        /// Each language has a short name and an expression language name, and FromLanguageName
        /// accepts either one.
        /// </summary>
        public const string VisualBasicLanguage = "VB";
        public const string VisualBasicExpressionLanguage = "VisualBasic";
        public const string CSharpLanguage = "C#";
        public const string CSharpExpressionLanguage = "CSharp";

        /// <summary>The language names that a text expression's editor shows (the same as the languages' names).</summary>
        public const string CSharpDisplayName = CSharpLanguage;
        public const string VisualBasicDisplayName = VisualBasicLanguage;

        /// <summary>
        /// The assemblies that a new workflow references for its expressions: the runtime's core (the
        /// ones every expression compiler takes), LINQ and the workflow runtime itself.
        /// </summary>
        public static IEnumerable<string> DefaultAssemblies { get; } = new[] { "mscorlib", "System", "System.Core", "System.Activities" };

        /// <summary>
        /// Matching is exact and case-sensitive; any other name throws NotImplementedException
        /// carrying that name.
        /// </summary>
        internal static ExpressionLanguage FromLanguageName(string language)
            => language switch
            {
                VisualBasicLanguage or VisualBasicExpressionLanguage => ExpressionLanguage.VisualBasic,
                CSharpLanguage or CSharpExpressionLanguage => ExpressionLanguage.CSharp,
                _ => throw new NotImplementedException(language),
            };

        /// <summary>
        /// Runs lazily; once cancellation is requested, iteration ends quietly and only the names
        /// already yielded are kept.
        /// </summary>
        public static IEnumerable<string> GetUnusedReferences(ImmutableArray<Diagnostic> diagnostics, CancellationToken ct = default)
        {
            foreach (var d in diagnostics)
            {
                if (ct.IsCancellationRequested)
                    yield break;

                if (d.Id == "UIP_UR")
                    yield return ExtractUnusedReferenceFromDiagnosticMessage(d.ToString());
            }
        }

        private static string ExtractUnusedReferenceFromDiagnosticMessage(string message)
        {
            // Takes the text between the first and last single quote, so "Reference 'System.Xml'
            // is unused" gives "System.Xml". With no quote, or only one, the length is -1 and
            // Substring throws ArgumentOutOfRangeException.
            var indexOfFirst = message.IndexOf('\'') + 1;
            var indexOfLast = message.LastIndexOf('\'');
            return message.Substring(indexOfFirst, indexOfLast - indexOfFirst);
        }
    }
}
