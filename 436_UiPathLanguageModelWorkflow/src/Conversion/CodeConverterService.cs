/*
 * Converts workflow expressions between Visual Basic and C# with ICSharpCode.CodeConverter.
 * VB-to-C# work runs in two phases. QueueForVbToCSharpConversion stores a closure per expression.
 * ConvertExpressionsFromVBToCSharp runs every closure, gives each usable wrapper class a fresh
 * GUID as document name, converts them all in one call, and writes each extracted result back into
 * the matching ExpressionModel.Value. C#-to-VB conversion handles one expression at a time,
 * references only the assemblies its used variables need, and reports failure through
 * ConversionResult instead of throwing.
 */
using System;
using System.Activities;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ICSharpCode.CodeConverter;
using Microsoft.CodeAnalysis;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;
using IExpressionActivity = System.Activities.Expressions.ITextExpression;

namespace UiPath.LanguageModel.Workflow.Conversion;

internal class CodeConverterService : ICodeConverterService
{
    /// <summary>
    /// Deferred wrapper-class factories, one per queued expression; they are not emptied by a
    /// conversion run, only by ClearConversionLists, so running the conversion twice rebuilds and
    /// reconverts every queued entry.
    /// </summary>
    private readonly List<Func<VBToCSharpConversionExpression>> _vbToCSharpConversionList = [];
    private readonly IMetadataReferenceProvider _metadataProvider;
    /// <summary>
    /// May be null; SimulateModelOutput then counts as true when choosing statement simplification.
    /// </summary>
    private readonly SerializationOptions _options;

    public CodeConverterService(IMetadataReferenceProvider metadataProvider, SerializationOptions options = null)
    {
        _metadataProvider = metadataProvider;
        _options = options;
    }

    public void ClearConversionLists()
    {
        _vbToCSharpConversionList.Clear();
    }

    public void QueueForVbToCSharpConversion(IExpressionActivity expressionActivity, ExpressionModel expressionModel,
        LMYamlSerializerContext context)
    {
        // Scope variables are read now, while the context's scope matches this expression;
        // namespaces, assemblies and the builder are read from the context only when the closure
        // runs.
        var scopedVariables = context.GetCurrentScopeVariables();
        _vbToCSharpConversionList.Add(() =>
            CreateVBToCSharpConversionWrapperClass(expressionModel, expressionActivity, context, scopedVariables));
    }

    public async Task ConvertExpressionsFromVBToCSharp(LMYamlSerializerContext context)
    {
        if (_vbToCSharpConversionList.Count == 0)
        {
            return;
        }

        Dictionary<string, ExpressionModel> guidToExpModel = new();
        var expressionsToBeConverted = new List<ExpressionToBeConverted>();
        foreach (var conversion in _vbToCSharpConversionList)
        {
            // A null result, from a factory that hit an exception, is treated like SkipConversion
            // by the `?? true` and dropped.
            var expToConvert = conversion();
            if (expToConvert?.SkipConversion ?? true)
                continue;

            // The GUID becomes the converter's document name, the only key that ties each result
            // back to its model in guidToExpModel.
            var guid = Guid.NewGuid().ToString();
            var expressionToConvert = new ExpressionToBeConverted(guid, expToConvert.ExpressionText);
            expressionsToBeConverted.Add(expressionToConvert);
            guidToExpModel.Add(guid, expToConvert.ExpressionModel);
        }

        if (expressionsToBeConverted.Count == 0)
        {
            return;
        }
        
        IReadOnlyCollection<Assembly> requiredAssemblies;
        // Without an ActivityBuilder every known assembly is referenced; otherwise only those the
        // builder needs.
        if (context.ActivityBuilder is null)
        {
            requiredAssemblies = context.AssembliesDict.Values.ToList();
        }
        else
        {
            requiredAssemblies =
                context.AssembliesDict.GetRequiredAssemblies(context.ActivityBuilder);
        }

        var requiredMetadataReferences = requiredAssemblies
            .GetRefs(_metadataProvider)
            .Select(a => (PortableExecutableReference)a)
            .ToList();
        var convertedResults = await ICSharpCode.CodeConverter.CodeConverter.ConvertAsync(
            new CodeWithOptions(expressionsToBeConverted)
            .WithTypeReferences(requiredMetadataReferences)
            .SetFromLanguage("Visual Basic")
            .SetToLanguage("C#")
            .SetSimplifyStatements(_options?.SimulateModelOutput ?? true));

        foreach (var result in convertedResults)
        {
            // A result that failed, reported exceptions or carries an unknown document name leaves
            // its model untouched, and an empty extraction keeps the original VB text as well.
            if (!result.Success || result.Exceptions.Any() ||
                !guidToExpModel.TryGetValue(result.DocumentName, out var model)) continue;
            var convertedString = VBToCSharpConverterHelper.ExtractExpression(result.ConvertedCode);
            if (!string.IsNullOrEmpty(convertedString))
            {
                model.Value = convertedString;
            }
        }
    }

    /// <summary>
    /// Reads the non-public Activity property through reflection; false when the property is absent
    /// or its value is not a bool.
    /// </summary>
    private static bool IsMetadataCached(Activity activity)
    {
        var prop = typeof(Activity).GetProperty(
            "IsMetadataCached",
            BindingFlags.Instance | BindingFlags.NonPublic
        );

        return prop?.GetValue(activity) is bool b && b;
    }

    public async Task<ConversionResult> ConvertCSharpToVBAsync(
        string code,
        IEnumerable<string> importedNamespaces,
        IDictionary<string, Type> variables,
        IDictionary<string, Assembly> assembliesDict)
    {
        try
        {
            // Code that is exactly one variable name reads the same in both languages, so it is
            // returned as a success unchanged.
            if (variables.ContainsKey(code)) return new ConversionResult(true, code, string.Empty);

            var requiredVariables = new Dictionary<string, Type>();

            // Keeps only variables the expression actually uses, each once: for "a + a * b" with
            // variables a, b and c this yields {a, b}.
            foreach (var identifier in await ExpressionsUtils.GetIdentifiersInCSharpExpression(code))
                if (variables.TryGetValue(identifier, out var type) && !requiredVariables.ContainsKey(identifier))
                    requiredVariables.Add(identifier, type);

            // Assemblies are picked from the types of the used variables, not from the whole
            // dictionary.
            var requiredMetadataReferences = assembliesDict
                .GetRequiredAssemblies(requiredVariables.Values)
                .GetRefs(_metadataProvider)
                .Select(a => (PortableExecutableReference)a)
                .ToList();

            var csharpHelper = new CSharpToVBConverterHelper(requiredMetadataReferences);

            var csharpExpressionWrapper = csharpHelper.CreateCSharpExpressionWrapperClass(code,
                requiredVariables, importedNamespaces);

            List<ExpressionToBeConverted> expressionsToBeConverted = new();

            var guid = Guid.NewGuid();
            expressionsToBeConverted.Add(new ExpressionToBeConverted(guid.ToString(), csharpExpressionWrapper));

            var options = new CodeWithOptions(expressionsToBeConverted)
                .WithTypeReferences(requiredMetadataReferences);

            var convertedResults = await ICSharpCode.CodeConverter.CodeConverter.ConvertAsync(options);
            // Exactly one document was submitted, so the first result is its result.
            var result = convertedResults.First();
            if (result.Success && !result.Exceptions.Any())
            {
                var convertedString = CSharpToVBConverterHelper.ExtractExpression(result.ConvertedCode);
                if (string.IsNullOrEmpty(convertedString))
                {
                    requiredVariables = null;
                    return new ConversionResult(false, string.Empty, string.Empty);
                }

                return new ConversionResult(result.Success, convertedString, string.Empty);
            }

            // Converter exceptions are joined with commas into the error text.
            return new ConversionResult(false, string.Empty,
                string.Join(",", result.Exceptions));
        }
        catch (Exception ex)
        {
            // Any exception, including one from identifier parsing, becomes a failed result
            // carrying its message, so callers never see it thrown.
            return new ConversionResult(false, string.Empty, ex.Message);
        }
    }

    /// <summary>
    /// Returns null on any exception, which the batch loop treats as a skipped entry.
    /// </summary>
    private VBToCSharpConversionExpression CreateVBToCSharpConversionWrapperClass(ExpressionModel expressionModel,
        IExpressionActivity expressionActivity, LMYamlSerializerContext context,
        IDictionary<string, Type> scopedVariables)
    {
        try
        {
            // The return type is the first generic argument of the expression activity's type; a
            // non-generic type throws here and ends in null.
            var returnType = expressionActivity.GetType().GenericTypeArguments[0];
                
            IReadOnlyCollection<Assembly> requiredAssemblies;
            if (context.ActivityBuilder is null)
            {
                requiredAssemblies = context.AssembliesDict.Values.ToList();        
            }
            else
            {
                requiredAssemblies = CompileUtils.GetRequiredAssemblies(context.AssembliesDict,
                context.ActivityBuilder);
            }
            
            var resultAssemblies = requiredAssemblies
                .GetRefs(_metadataProvider)
                .Select(a => (PortableExecutableReference)a)
                .ToList();
            var helper = new VBToCSharpConverterHelper(resultAssemblies);
            // The helper decides through skipConversion whether this expression needs conversion;
            // skipped entries carry empty text.
            var csharpConvertedExpression = helper.GenerateWrapperClass(expressionModel.Value,
                context.NamespaceImports, scopedVariables, returnType, out var skipConversion);

            if (skipConversion)
            {
                return new VBToCSharpConversionExpression(string.Empty, expressionModel, true);
            }

            return new VBToCSharpConversionExpression(csharpConvertedExpression, expressionModel, false);
        }
        catch (Exception)
        {
        }

        return null;
    }
}

/// <summary>
/// Carries the generated wrapper class text, the model whose Value receives the result, and whether
/// to skip it.
/// </summary>
internal record VBToCSharpConversionExpression(string ExpressionText, ExpressionModel ExpressionModel,
    bool SkipConversion);
