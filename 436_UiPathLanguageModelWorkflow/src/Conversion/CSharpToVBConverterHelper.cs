/*
 * Turns a C# expression into C# source for a class Convert.SimpleClass, whose static
 * CreateExpression method returns the expression as a typed Expression lambda with one parameter
 * per variable and a using directive per namespace. WrapExpression, FormatNamespaces and
 * GetTypeName fill ClassTemplate. Type names come from the Roslyn scripting C# object formatter,
 * which is reached by reflection once per process through two static fields. CreateCompilation
 * returns a C# library compilation over the shared metadata references. ExtractExpression works in
 * the other direction, pulling the body of the first single-line lambda out of Visual Basic code.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.InteropServices;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using ReflectionMagic;
using Microsoft.CodeAnalysis.Scripting.Hosting;
using System.Runtime.CompilerServices;

namespace UiPath.LanguageModel.Workflow.Conversion;

internal class CSharpToVBConverterHelper : ConverterHelper
{
    /// <summary>
    /// Shared by all instances and threads; each DefineDelegate call increments it atomically, so
    /// generated delegate names Func1, Func2 and so on do not repeat within the process.
    /// </summary>
    private static int DelegateIdx = 0;
    /// <summary>
    /// Both formatter fields are created by name through reflection, and any failure there surfaces
    /// when the class is first initialized.
    /// </summary>
    private static readonly dynamic FormatterOptions = GetTypeOptions();
    private static readonly dynamic TypeNameFormatter = GetTypeNameFormatter();

    public CSharpToVBConverterHelper(IReadOnlyCollection<MetadataReference> metadataReferences) : base(metadataReferences)
    {
    }

    public override StringComparer IdentifierNameComparer => StringComparer.Ordinal;
    protected override int IdentifierKind => (int)Microsoft.CodeAnalysis.CSharp.SyntaxKind.IdentifierName;

    /// <summary>
    /// {0} receives the using directives and {1} the wrapped expression; doubled braces become
    /// literal braces in string.Format.
    /// </summary>
    protected override string ClassTemplate => @"{0}
namespace Convert
{{ 
public class SimpleClass 
{{
{1}
}}
}}";

    /// <summary>
    /// Unlike GenerateWrapperClass, this takes every given variable as a parameter in dictionary
    /// order and fixes the result type to object; for example, x:int and s:string give names "x, s"
    /// and types formatted from int, string and object.
    /// </summary>
    public string CreateCSharpExpressionWrapperClass(string csharpCode, IDictionary<string, Type> variables, IEnumerable<string> importedNamespaces)
    {
        var argName = string.Join(", ", variables.Select(var => var.Key));
        var delegateReturnType = string.Join(", ", variables.Select(var => var.Value)
            .Concat(new[] { typeof(object) }).Select(GetTypeName));

        var ret = WrapExpression(delegateReturnType, argName, csharpCode);
        var imports = FormatNamespaces(importedNamespaces);
        return string.Format(ClassTemplate, imports, ret);
    }

    public static string ExtractExpression(string code)
    {
        var tree = VisualBasicSyntaxTree.ParseText(code);
        // Only the first single-line lambda in document order is used; code without one yields an
        // empty string.
        var l = tree.GetRoot().DescendantNodes()
            .OfType<SingleLineLambdaExpressionSyntax>()
            .FirstOrDefault();
        return l != null ? l.Body.ToString() : string.Empty;
    }

    protected override string WrapExpression(string types, string names, string code)
    {
        // Up to 16 type names (15 parameters plus the result) use Func; more get a generated
        // delegate. Commas inside generic names are not counted, e.g. Dictionary<string, int>
        // counts as one.
        if (SplitTopLevel(types).Length <= 16)
            return $"public static Expression<Func<{types}>> CreateExpression() => ({names}) => {code};";
        var (delegateWrapper, delegateName) = DefineDelegate(types);
        // The delegate definition is emitted in the class body ahead of the method that uses it.
        return $"{delegateWrapper} \n public static Expression<{delegateName}<{types}>> CreateExpression() => ({names}) => {code};";
    }

    protected override string FormatNamespaces(IEnumerable<string> importedNamespaces)
    {
        return string.Join(Environment.NewLine, importedNamespaces.Select(n => $"using {n};"));
    }

    private static (string DelegateDefinition, string DelegateName) DefineDelegate(string type)
    {
        var count = SplitTopLevel(type).Length;
        var sbTypes = new StringBuilder();
        var sbParameters = new StringBuilder();
        // Every type but the last becomes a contravariant parameter, and the last becomes TResult;
        // for example, 18 types give T0 to T16 with arg0 to arg16.
        for (int i = 0; i < count - 1; i++)
        {
            sbTypes.Append($"in T{i}, ");
            sbParameters.Append($" T{i} arg{i},");
        }
        // Drops the trailing comma; from WrapExpression the count is above 16, so the builder is
        // not empty here.
        sbParameters.Remove(sbParameters.Length - 1, 1);
        var idx = Interlocked.Add(ref DelegateIdx, 1);
        var delegateName = $"Func{idx}";
        return ($"public delegate TResult {delegateName}<{sbTypes} out TResult>({sbParameters});", delegateName);
    }

    protected override string GetTypeName(Type type)
    {
        return (string)TypeNameFormatter.FormatTypeName(type, FormatterOptions);
    }

    private static object GetTypeOptions()
    {
        var commonTypeNameFormatterOptions = typeof(ObjectFormatter).Assembly.GetType("Microsoft.CodeAnalysis.Scripting.Hosting.CommonTypeNameFormatterOptions");
        var options = Activator.CreateInstance(commonTypeNameFormatterOptions, new object[] { 0, true });
        return options;
    }


    private static object GetTypeNameFormatter()
    {
        // ReflectionMagic's AsDynamicType lets the static s_impl member and its TypeNameFormatter
        // be read by name.
        return typeof(CSharpScript).Assembly.GetType("Microsoft.CodeAnalysis.CSharp.Scripting.Hosting.CSharpObjectFormatter").AsDynamicType().s_impl.TypeNameFormatter;
    }

    protected override Compilation CreateCompilation(string code, IEnumerable<string> importedNamespaces)
    {
        // checkOverflow makes integer arithmetic checked by default, like the Visual Basic
        // compilation in the other helper.
        var cSharpCompilationOptions = new CSharpCompilationOptions(
            outputKind: OutputKind.DynamicallyLinkedLibrary,
            metadataReferenceResolver: default,
            usings: importedNamespaces,
            checkOverflow: true,
            sourceReferenceResolver: SourceFileResolver.Default,
            concurrentBuild: !RuntimeInformation.IsOSPlatform(OSPlatform.Create("BROWSER")));

        // A fresh GUID assembly name keeps each compilation's identity distinct.
        return CSharpCompilation.Create(
          assemblyName: Guid.NewGuid().ToString(),
          options: cSharpCompilationOptions,
          references: MetadataReferences);
    }
}
