/*
 * Compiles expression texts, with the given namespaces, assembly names and workflow variables,
 * into a Roslyn Compilation, and returns the syntax tree through an out parameter.
 */
using Microsoft.CodeAnalysis;
using System.Activities;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Shared.Interfaces
{
    public interface IExpressionCompiler
    {
        Compilation Compile(IEnumerable<string> expressionTexts,
            IEnumerable<string> namespaces,
            IEnumerable<string> assemblyNames,
            IEnumerable<Variable> variables,
            out SyntaxTree tree);
    }
}
