/*
 * Resolves C# type names such as "int", "List<string>" or namespace-qualified names to reflection
 * Type objects. Lookups first try Type.GetType, then search the container's assemblies, once with
 * the bare name and then with each imported namespace as a prefix. Generic names are split into a
 * base name plus arity and their arguments, which are resolved recursively through TryFindType.
 * Successful lookups made without an assembly filter are cached by the name as given, and
 * assemblies whose GetType throws are skipped on later searches.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;
using UiPath.LanguageModel.Workflow.Interfaces;

namespace UiPath.LanguageModel.Workflow;

internal class TypeNameResolver : ITypeNameResolver
{
    /// <summary>
    /// Keyed by the exact input string, so "int" and "System.Int32" get separate entries.
    /// </summary>
    private readonly IDictionary<string, Type> _typeCache;
    private IAssemblyContainer _assemblyContainer;

    /// <summary>
    /// Holds full names of assemblies whose GetType threw; GetTypeFromContainer excludes them from
    /// every later search.
    /// </summary>
    private HashSet<string> _blacklistedAssemblies;

    /// <summary>
    /// Maps C# keywords to full names, so "int" becomes "System.Int32" before any lookup.
    /// </summary>
    private static readonly Dictionary<string, string> AliasTypes = new Dictionary<string, string>
    {
        ["byte"] = "System.Byte",
        ["sbyte"] = "System.SByte",
        ["int"] = "System.Int32",
        ["uint"] = "System.UInt32",
        ["short"] = "System.Int16",
        ["ushort"] = "System.UInt16",
        ["long"] = "System.Int64",
        ["ulong"] = "System.UInt64",
        ["float"] = "System.Single",
        ["double"] = "System.Double",
        ["decimal"] = "System.Decimal",
        ["char"] = "System.Char",
        ["bool"] = "System.Boolean",
        ["string"] = "System.String",
        ["object"] = "System.Object"
    };

    /// <summary>
    /// These namespaces are always tried, ahead of any caller-supplied imports.
    /// </summary>
    private static readonly List<string> DefaultImports = new List<string>
    {
        "System",
        "System.Data",
        "System.Collections.Generic"
    };

    public TypeNameResolver(IAssemblyContainer assemblyContainer)
    {
        _typeCache = new Dictionary<string, Type>();
        _blacklistedAssemblies = new HashSet<string>();
        _assemblyContainer = assemblyContainer;
    }

    public bool TryFindType(string typeName, IEnumerable<string> namespaceImports, out Type type)
    {
        return TryFindType(typeName, namespaceImports, null, out type);
    }

    /// <summary>
    /// Tries a plain lookup, then a generic lookup, then a generic lookup with "System.Activities."
    /// prepended, returning the first non-null result.
    /// </summary>
    public bool TryFindType(string typeName, IEnumerable<string> namespaceImports, IEnumerable<string> assemblies, out Type type)
    {
        _typeCache.TryGetValue(typeName, out type);

        if (type != null)
        {
            return true;
        }

        // A null import list still yields the three default namespaces.
        var imports = namespaceImports == null
            ? (DefaultImports)
            : DefaultImports.Concat(namespaceImports);

        type = GetTypeFromName(typeName, imports,assemblies)
            ?? GetGenericType(typeName, imports,assemblies)
            ?? GetGenericType("System.Activities." + typeName, imports,assemblies);
        
        // Results found under an assembly filter are not cached, since the same name may resolve
        // differently without that filter.
        if (type != null && assemblies == null)
        {
            _typeCache[typeName] = type;
        }

        return type != null;
    }

    private Type GetTypeFromName(string typeName, IEnumerable<string> namespaceImports, IEnumerable<string> assemblies)
    {
        var aliasedTypeName = typeName;

        // Only an exact keyword match is aliased; "int[]" is left unchanged.
        if (AliasTypes.TryGetValue(typeName, out string resolvedAliasedName))
        {
            aliasedTypeName = resolvedAliasedName;
        }

        // ReSharper disable once PossibleMultipleEnumeration
        var t = GetTypeByFullName(aliasedTypeName, assemblies);

        if (t != null)
        {
            return t;
        }

        // Example: "DataTable" fails as a full name, then "System.DataTable", and then
        // "System.Data.DataTable" is tried.
        if (namespaceImports != null)
        {
            foreach (var ns in namespaceImports)
            {
                // ReSharper disable once PossibleMultipleEnumeration
                t = GetTypeByFullName(ns + '.' + aliasedTypeName, assemblies);

                if (t != null)
                {
                    return t;
                }
            }
        }

        return null;
    }

    private Type GetTypeByFullName(string typeFullName, IEnumerable<string> assemblies)
    {
        try
        {
            var type = Type.GetType(typeFullName, false);

            if (type != null)
            {
                return type;
            }
        }
        catch (Exception e)
        {
        }

        // The text before the first comma is kept, so an assembly-qualified name is searched by
        // its type part only.
        return GetTypeFromContainer(typeFullName.Split(',')[0], assemblies);
    }

    private Type GetTypeFromContainer(string typeName, IEnumerable<string> assemblies)
    {
        IEnumerable<System.Reflection.Assembly> s= _assemblyContainer.GetAssemblies();
        // With a filter, an assembly qualifies when its full name contains any filter string as a
        // substring.
        s = s.Where(a => !string.IsNullOrEmpty(a?.FullName) 
            && !_blacklistedAssemblies.Contains(a?.FullName ?? "") 
            && (assemblies == null || assemblies.Where(filterAssembly => a !=null && a.FullName.Contains(filterAssembly)  ).Any()  ));
        foreach (var asm in s)
        {
            try
            {
                var t = asm.GetType(typeName);

                if (t != null)
                {
                    return t;
                }
            }
            catch (Exception e)
            {
                // A throwing assembly is recorded so it is skipped on later searches.
                _blacklistedAssemblies.Add(asm.FullName ?? "");
            }
        }

        return null;
    }

    /// <summary>
    /// Names without angle brackets fall back to a plain lookup, so the "System.Activities." retry
    /// also covers non-generic names.
    /// </summary>
    private Type GetGenericType(string typeName, IEnumerable<string> namespaceImports, IEnumerable<string> assemblies)
    {
        var m = Regex.Match(typeName, "^(.+?)<(.+)>$");

        if (!m.Success)
        {
            return GetTypeFromName(typeName, namespaceImports, assemblies);
        }

        // Example: "Dictionary<string, List<int>>" gives prefix "Dictionary" and arguments
        // "string" and "List<int>", so "Dictionary`2" is looked up.
        var prefix = m.Groups[1].Value;
        // Arguments are split only on commas outside nested angle brackets, so a nested argument
        // list like "Dictionary<string, List<int>>" keeps its inner arguments together.
        var args = SplitTopLevelArguments(m.Groups[2].Value);

        // ReSharper disable once PossibleMultipleEnumeration
        var t = GetTypeFromName(prefix + $"`{args.Length}", namespaceImports, assemblies);

        if (t == null)
        {
            return null;
        }

        var typeArgs = new List<Type>();

        // Any unresolvable argument makes the whole generic lookup fail.
        foreach (var arg in args)
        {
            // ReSharper disable once PossibleMultipleEnumeration
            if (!TryFindType(arg, namespaceImports,assemblies, out var argType))
            {
                return null;
            }

            typeArgs.Add(argType);
        }

        // Uses the closed type, e.g. Dictionary`2 with String and List`1 of Int32.
        return t.MakeGenericType(typeArgs.ToArray());
    }

    /// <summary>
    /// Tracks bracket depth so only commas at depth zero split; "string, List&lt;int&gt;" yields
    /// "string" and "List&lt;int&gt;", and an empty string yields one empty entry.
    /// </summary>
    internal static ImmutableArray<string> SplitTopLevelArguments(string text)
    {
        var result = ImmutableArray.CreateBuilder<string>();
        var depth = 0;
        var start = 0;

        for (var i = 0; i < text.Length; i++)
        {
            var c = text[i];

            if (c == '<')
            {
                depth++;
            }
            else if (c == '>')
            {
                depth--;
            }
            else if (c == ',' && depth == 0)
            {
                result.Add(text.Substring(start, i - start).Trim());
                start = i + 1;
            }
        }

        // Adds the final argument, which has no trailing comma.
        result.Add(text.Substring(start).Trim());
        return result.ToImmutable();
    }
}
