using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.LanguageModel.Workflow.Conversion;

/// <summary>
/// Gets C# or VisualBasic code and generates a wrapper class made of two things:
/// * Csharp/VBnet code that wraps the input into a lambda expression
/// * CSharp/Vbnet import directives for the imported namespaces
/// </summary>
internal abstract class ConverterHelper
{
    protected ConverterHelper(IReadOnlyCollection<MetadataReference> metadataReferences)
    {
        MetadataReferences = metadataReferences;
    }

    protected IReadOnlyCollection<MetadataReference> MetadataReferences { get; init; }

    protected abstract string ClassTemplate { get; }

    /// <summary>
    /// Builds source for a class whose single member wraps the code as a lambda over the in-scope
    /// variables it references. It returns empty and sets skipConversion when the code is exactly
    /// one such variable name.
    /// </summary>
    public string GenerateWrapperClass(string code, IEnumerable<string> importedNamespaces, IDictionary<string, Type> variablesInScope, Type expressionReturnType, out bool skipConversion)
    {
        skipConversion = false;
        // The tree is used only to collect identifier names here. Diagnostics are not examined.
        var syntaxTree = CreateCompilation(code, importedNamespaces).SyntaxTrees.First();
        var names = GetIdentifiers(syntaxTree);
        // Keyed with the language's comparer so that VB names differing only in case collapse to
        // one lambda parameter.
        var vars = new Dictionary<string, Type>(IdentifierNameComparer);
        foreach (var name in names)
            if (variablesInScope.TryGetValue(name, out var type) && !vars.ContainsKey(name))
                vars.Add(name, type);
        //Expression was type non-expression
        if (vars.ContainsKey(code))
        {
            // The code is a bare variable name, so there is nothing to convert.
            skipConversion = true;
            return string.Empty;
        }

        // Names here and types on the next line enumerate the same dictionary, so the n-th name
        // pairs with the n-th type.
        var resultName = string.Join(", ", vars.Select(var => var.Key));
        // The return type goes last, as Func expects; e.g. a:int, b:string returning bool gives
        // "int, string, bool".
        var resultType = string.Join(", ", vars.Select(var => var.Value).Concat(new[] { expressionReturnType }).Select(GetTypeName));
        var resultExpression = WrapExpression(resultType, resultName, code);
        var importedNamespacesRes = FormatNamespaces(importedNamespaces);
        return string.Format(ClassTemplate, importedNamespacesRes, resultExpression);
    }

    protected abstract string GetTypeName(Type type);
    protected abstract Compilation CreateCompilation(string code, IEnumerable<string> importedNamespaces);
    protected abstract string WrapExpression(string types, string names, string code);
    public abstract StringComparer IdentifierNameComparer { get; }

    protected abstract int IdentifierKind { get; }
    protected abstract string FormatNamespaces(IEnumerable<string> importedNamespaces);

    /// <summary>
    /// Distinct uses the language comparer, so a VB name written in two casings yields one entry.
    /// </summary>
    private IEnumerable<string> GetIdentifiers(SyntaxTree syntaxTree)
    {
        return syntaxTree.GetRoot()
                .DescendantNodesAndSelf()
                .Where(n => n.RawKind == IdentifierKind)
                .Select(n => n.ToString()).Distinct(IdentifierNameComparer).ToArray();
    }

    /// <summary>
    /// Splits a list of type names on the commas outside brackets, so a generic, array or tuple
    /// name such as Dictionary&lt;string, int&gt; or Dictionary(Of String, Integer) is one entry.
    /// </summary>
    protected static string[] SplitTopLevel(string types)
    {
        var parts = new List<string>();
        int depth = 0, start = 0;
        for (int i = 0; i < types.Length; i++)
        {
            var c = types[i];
            if (c == '<' || c == '[' || c == '(') depth++;
            else if (c == '>' || c == ']' || c == ')') depth--;
            else if (c == ',' && depth == 0)
            {
                parts.Add(types.Substring(start, i - start));
                start = i + 1;
            }
        }
        parts.Add(types.Substring(start));
        return parts.ToArray();
    }
}
