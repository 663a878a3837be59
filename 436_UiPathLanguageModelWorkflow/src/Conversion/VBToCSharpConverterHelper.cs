/*
 * Does the Visual Basic side of ConverterHelper. It parses a VB expression under the given imports
 * so the base class can gather its identifiers. It then builds VB source for Convert.SimpleClass,
 * with a shared read-only property MyFunc that returns the expression as a lambda over the
 * variables in scope. Identifiers compare case-insensitively, as in VB. ExtractExpression goes the
 * other way, returning the body of the first lambda found in C# code.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Scripting.Hosting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace UiPath.LanguageModel.Workflow.Conversion;

internal class VBToCSharpConverterHelper : ConverterHelper
{
    public VBToCSharpConverterHelper(IReadOnlyCollection<MetadataReference> metadataReferences) : base(metadataReferences)
    {
    }
    /// <summary>
    /// {0} takes the Imports lines and {1} the MyFunc property; no brace escaping is needed here.
    /// </summary>
    protected override string ClassTemplate => @"{0}
Namespace Convert 
 Public Class SimpleClass
{1}
End Class
End Namespace";
    protected override int IdentifierKind => (int)Microsoft.CodeAnalysis.VisualBasic.SyntaxKind.IdentifierName;
    /// <summary>
    /// Case-insensitive, so identifiers x and X collapse into one parameter.
    /// </summary>
    public override StringComparer IdentifierNameComparer => StringComparer.OrdinalIgnoreCase;

    public static string ExtractExpression(string code)
    {
        var tree = Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(code);
        // LambdaExpressionSyntax covers both simple and parenthesized C# lambdas; the first in
        // document order is used, and code without one gives an empty string.
        var l = tree.GetRoot().DescendantNodes()
            .OfType<LambdaExpressionSyntax>()
            .FirstOrDefault();
        return l != null ? l.Body.ToString() : string.Empty;
    }


    protected override Compilation CreateCompilation(string code, IEnumerable<string> importedNamespaces)
    {
        // The namespaces become project-level global imports, so the parsed code needs no Imports
        // statements of its own.
        var envGlobalImports = GlobalImport.Parse(importedNamespaces);
        var envImports = new VisualBasicCompilationOptions(
            OutputKind.DynamicallyLinkedLibrary,
            mainTypeName: null,
            scriptClassName: "Script",
            globalImports: envGlobalImports,
            rootNamespace: "",
            optionStrict: OptionStrict.On,
            optionInfer: true,
            optionExplicit: true,
            optionCompareText: false,
            parseOptions: null,
            embedVbCoreRuntime: false,
            optimizationLevel: OptimizationLevel.Debug,
            checkOverflow: true,
            cryptoKeyContainer: null,
            cryptoKeyFile: null,
            cryptoPublicKey: default,
            delaySign: null,
            platform: Microsoft.CodeAnalysis.Platform.AnyCpu,
            generalDiagnosticOption: ReportDiagnostic.Default,
            specificDiagnosticOptions: null,
            publicSign: false,
            deterministic: false,
            xmlReferenceResolver: null,
            sourceReferenceResolver: SourceFileResolver.Default,
            metadataReferenceResolver: null,
            assemblyIdentityComparer: null,
            strongNameProvider: null,
            concurrentBuild: !RuntimeInformation.IsOSPlatform(OSPlatform.Create("BROWSER")));

        var envCompilation = VisualBasicCompilation.Create(
          assemblyName: Guid.NewGuid().ToString(),
          options: envImports,
          references: MetadataReferences);
        // The code is parsed as script with a leading "?", the VB print shorthand, so a bare
        // expression forms a complete statement whose identifiers can be collected.
        var tree = VisualBasicSyntaxTree.ParseText("? " + code, new VisualBasicParseOptions(LanguageVersion.Latest, DocumentationMode.Parse, SourceCodeKind.Script));
        return envCompilation.AddSyntaxTrees(tree);
    }

    protected override string GetTypeName(Type type)
    {
        // A null type gives an empty name instead of reaching the formatter.
        return type != null ? VisualBasicObjectFormatter.FormatTypeName(type) : "";
    }

    protected override string WrapExpression(string types, string names, string code)
    {

        // Up to 16 top-level type names (15 parameters plus the result) fit Func(Of ...); more
        // need a generated delegate.
        if (SplitTopLevel(types).Length <= 16)
            return $@"Public Shared ReadOnly Property MyFunc As Func(Of {types})
    Get
        Return Function({names}) {code}
    End Get
End Property
";
        var (delegateWrapper, delegateName) = DefineDelegate(types);
        return $"{delegateWrapper} \n" + $@" Public Shared ReadOnly Property MyFunc As {delegateName}(Of {types})
    Get
        Return Function({names}) {code}
    End Get
End Property
";
    }


    protected override string FormatNamespaces(IEnumerable<string> importedNamespaces)
    {
        return string.Join(Environment.NewLine, importedNamespaces.Select(n => $"Imports {n}"));
    }
    /// <summary>
    /// Separate from the C# helper's counter and incremented atomically, so generated VB delegate
    /// names do not repeat.
    /// </summary>
    private static int DelegateIdx;
    private static (string DelegateDefinition, string DelegateName) DefineDelegate(string type)
    {

        var variables = SplitTopLevel(type);
        var sbTypes = new StringBuilder();
        var sbParameters = new StringBuilder();
        // For example, 18 types give In T0 through In T16 and ByVal arg0 as T0 through arg16 as
        // T16, with the last type becoming TResult.
        for (int i = 0; i < variables.Length - 1; i++)
        {
            sbTypes.Append($" In T{i},");
            sbParameters.Append($" ByVal arg{i} as T{i},");
        }
        // Only the parameter list loses its trailing comma; the comma left in sbTypes separates
        // the last In parameter from Out TResult.
        sbParameters.Remove(sbParameters.Length - 1, 1);
        var idx = Interlocked.Add(ref DelegateIdx, 1);
        var delegateName = $"Func{idx}";
        return ($"Public Delegate Function {delegateName}(Of {sbTypes} Out TResult)({sbParameters}) As TResult", delegateName);
    }
}
