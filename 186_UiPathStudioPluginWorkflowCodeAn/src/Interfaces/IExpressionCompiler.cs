/*
 * Describes a compiler for one expression language that builds a Roslyn Compilation from imported
 * namespaces and assembly names. The expressions come either from plain texts with variable models
 * or grouped in scopes.
 */
using System.Collections.Generic;

using Microsoft.CodeAnalysis;

using UiPath.Project;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.Interfaces;

public interface IExpressionCompiler
{
    ExpressionLanguage ExpressionLanguage { get; }

    Compilation Compile(
        IEnumerable<string> expressionTexts,
        IEnumerable<string> namespaces,
        IEnumerable<string> assemblyNames,
        IEnumerable<IVariableModel> variables);
    Compilation Compile(
        IEnumerable<ExpressionsInScope> rootExpressions,
        IEnumerable<string> namespaces,
        IEnumerable<string> assemblyNames);
}
