using System.Collections.Generic;
using System;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;

namespace UiPath.Studio.Plugin.Workflow.SyntaxLanguage;

/// <summary>
/// What the plug-in needs to know of an expression language: the imports every workflow in it has,
/// how its names compare, and how it writes default values, casts, generic types and value expressions.
/// </summary>
public interface ISyntaxLanguageService
{
    IEnumerable<ImportReference> ImportReferences { get; }

    StringComparison StringComparison { get; }

    string FormatDefaultValueExpression(Type type);

    string FormatDirectCast(string expression, string targetType);

    string FormatGenericType(string genericTypeName, params string[] argumentTypes);

    /// <summary>The generic type of the language's value expressions (VisualBasicValue`1, CSharpValue`1).</summary>
    Type GetVariableContainerType();
}
