using Microsoft.CodeAnalysis;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UiPath.Studio.Plugin.Workflow.CSharp.Utilities
{
    /// <summary>
    /// Static clas for converting roslin symbols to <see cref="Type"/>s
    /// </summary>
    public static class SymbolToTypeHelper
    {
        /// <summary>
        /// Known assemblies that can be unloaded.
        /// In .NET Core, assemblies that are marked collectible can be unloaded.
        /// That means that the resources that have been loaded in the assembly memory space can be cleared out
        /// and re-loaded when we want to reuse those resources. (For example when opening studio projects).
        /// When the assembly is unloaded, open type --> AssemblyLoadContext.Default.LoadFromAssemblyName ends in a fatal AccesViolation.
        /// This can be avoided by using the assembly from which the types were loaded instead of loading it to the default load context.
        /// <see cref="https://github.com/dotnet/runtime/issues/23997"/>
        /// </summary>
        private static readonly ConcurrentDictionary<string, WeakReference<Assembly>> KnownCollectableAssemblyNames = new();

        /// <summary>
        /// Type parameters are kept in the display string; used for non-generic names and for
        /// non-type symbols.
        /// </summary>
        private static SymbolDisplayFormat _generalFormater = new SymbolDisplayFormat(
               typeQualificationStyle: SymbolDisplayTypeQualificationStyle.NameAndContainingTypesAndNamespaces,
            genericsOptions: SymbolDisplayGenericsOptions.IncludeTypeParameters,
            miscellaneousOptions: SymbolDisplayMiscellaneousOptions.ExpandNullable);

        /// <summary>
        /// Generic arguments are dropped here because GetFullNameFromGenericType appends them in
        /// reflection form after the arity marker.
        /// </summary>
        private static SymbolDisplayFormat _genericTypeFormater = new SymbolDisplayFormat(
              typeQualificationStyle: SymbolDisplayTypeQualificationStyle.NameAndContainingTypesAndNamespaces,
            genericsOptions: SymbolDisplayGenericsOptions.None,
            miscellaneousOptions: SymbolDisplayMiscellaneousOptions.ExpandNullable);

        /// <summary>
        /// Gets the <see cref="Type"/> of the <see cref="ISymbol"/>
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static Type GetType(ISymbol symbol)
        {
            if (symbol is ITypeSymbol typeSymbol)
            {
                return GetType(typeSymbol);
            }

            // Non-type symbols have no assembly part added, so only types that Type.GetType
            // resolves without an assembly name can be found.
            return Type.GetType(symbol.ToDisplayString(_generalFormater));
        }

        /// <summary>
        /// Gets the <see cref="Type"/> of <see cref="ITypeSymbol"/>
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static Type GetType(ITypeSymbol symbol)
        {
            if (symbol is INamedTypeSymbol namedType) { return GetType(namedType); }
            if (symbol is IArrayTypeSymbol arraySymbol) { return GetType(arraySymbol); }

            return Type.GetType(GetFullyQualifiedName(symbol));
        }

        /// <summary>
        /// Gets the <see cref="Type"/> of <see cref="INamedTypeSymbol"/>
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static Type GetType(INamedTypeSymbol namedType)
        {
            //Handle generic case
            string typeFullName;
            // Generic types need reflection syntax with the arity and assembly-qualified
            // arguments, which the display string does not produce.
            if (namedType.IsGenericType)
            {
                typeFullName = GetFullNameFromGenericType(namedType);
            }
            else
            {
                typeFullName = GetFullyQualifiedName(namedType);
            }

            // check if we have an assembly that is collectible
            if (namedType.ContainingAssembly != null && KnownCollectableAssemblyNames.TryGetValue(namedType.ContainingAssembly.Name, out WeakReference<Assembly> assemblyReference) &&
                assemblyReference.TryGetTarget(out Assembly cachedAssembly))
            {
                // A type from a collectible assembly is resolved through the cached instance and
                // not through the default load context.
                return cachedAssembly.GetType(WithoutAssemblyName(typeFullName));
            }

            // try to access the type from the default AssemblyLoadContext
            try
            {
                return Type.GetType(typeFullName);
            }
            catch (System.IO.FileLoadException ex)
            {
                // "This assembly cannot be loaded twice in the same app. This is a conflicting load."
                // probably this an assembly that was loaded from another Load context and is also collectible.
                if (namedType.ContainingAssembly == null) throw;

                // Only a collectible assembly with the same simple name is taken; if none exists
                // the original FileLoadException is rethrown.
                var collectibleAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == namedType.ContainingAssembly.Name && a.IsCollectible);
                if (collectibleAssembly == null) throw;

                // Held weakly so the cache does not keep an unloaded assembly alive; once
                // collected, the next call goes through Type.GetType again.
                KnownCollectableAssemblyNames[namedType.ContainingAssembly.Name] = new WeakReference<Assembly>(collectibleAssembly);
                return collectibleAssembly.GetType(WithoutAssemblyName(typeFullName));
            }
        }

        /// <summary>
        /// Gets the <see cref="Type"/> of <see cref="IArrayTypeSymbol"/>
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static Type GetType(IArrayTypeSymbol arraySymbol)
        {
            ITypeSymbol elementType = arraySymbol.ElementType;

            if (elementType is INamedTypeSymbol namedType)
            {
                // Resolving the element type first makes collectible and generic element types go
                // through the same lookup; a null result gives null.
                return GetType(namedType)?.MakeArrayType();
            }

            // Only single-dimensional arrays are named this way; the rank is not read.
            return Type.GetType(GetFullyQualifiedName(elementType) + "[]");
        }

        /// <summary>
        /// Gets the FullyQualifiedName for the type represented by the passed in <see cref="ITypeSymbol"/>
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        private static string GetFullyQualifiedName(ITypeSymbol symbol)
        {
            // Ex: "System.String"
            string typeFullName = symbol.ToDisplayString(_generalFormater);

            // General format for a fully qualified name:
            // "typeFullName, assemblyInfo"

            // The assembly is needed to correctly resolve the Type.
            // Example: "System.String, System.Private.CoreLib, Version=5.0.0.0, Culture=neutral, PublicKeyToken=7cec85d7bea7798e"
            IAssemblySymbol assembly = symbol.ContainingAssembly;

            //We need to check type argument symbols of genericTypes so we get their assemblies
            if (symbol is IArrayTypeSymbol arrayTypeSymbol)
            {
                // An array symbol has no containing assembly of its own, so the element type's
                // assembly is used.
                assembly = arrayTypeSymbol.ElementType?.ContainingAssembly;
            }

            if (assembly != null)
            {
                typeFullName += ", " + assembly.ToDisplayString();
            }

            return typeFullName;
        }

        private static string WithoutAssemblyName(string typeName)
        {
            int depth = 0;
            for (int i = 0; i < typeName.Length; i++)
            {
                char c = typeName[i];
                if (c == '[') depth++;
                else if (c == ']') depth--;
                else if (c == ',' && depth == 0) return typeName.Substring(0, i);
            }
            return typeName;
        }

        private static string GetFullNameFromGenericType(INamedTypeSymbol namedType)
        {
            string fullName = namedType.ToDisplayString(_genericTypeFormater);
            string assemblyName = namedType.ContainingAssembly.ToDisplayString();

            var stringBuilder = new StringBuilder();
            // Builds reflection syntax, for example List<int> becomes
            // "System.Collections.Generic.List`1[[System.Int32, ...]],<assembly>".
            stringBuilder.Append($"{fullName}`{namedType.Arity}[");
            foreach (var t in namedType.TypeArguments)
            {
                stringBuilder.Append("[");
                // Each type argument is resolved recursively, so an unresolvable argument throws
                // NullReferenceException here.
                stringBuilder.Append(GetType(t).AssemblyQualifiedName);
                stringBuilder.Append("],");
            }
            // Removes the trailing comma after the last argument before the list is closed.
            stringBuilder.Length -= 1;
            stringBuilder.Append("],");
            stringBuilder.Append(assemblyName);

            return stringBuilder.ToString();
        }
    }
}
