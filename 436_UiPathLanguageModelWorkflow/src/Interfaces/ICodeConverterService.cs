/*
 * Converts expressions between C# and Visual Basic. C# to VB is a single asynchronous call that
 * takes namespaces, variables and assemblies. VB to C# is split into queueing single expressions,
 * a separate asynchronous conversion over a serializer context, and clearing the lists.
 */
using System.Activities.Expressions;
using System.Reflection;
using UiPath.LanguageModel.Workflow.Conversion;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface ICodeConverterService
{
    Task<ConversionResult> ConvertCSharpToVBAsync(string csharpCode, IEnumerable<string> importedNamespaces, IDictionary<string, Type> variables, IDictionary<string, Assembly> assembliesDict);
    void QueueForVbToCSharpConversion(ITextExpression expressionActivity, ExpressionModel expressionModel, LMYamlSerializerContext context);
    void ClearConversionLists();
    Task ConvertExpressionsFromVBToCSharp(LMYamlSerializerContext context);
}
