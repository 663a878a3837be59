using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.View;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>
    /// Whether an expression of the designer's workflow gives a number: it is compiled, by the project's
    /// expression compiler, with the workflow's imports and references and the variables and arguments in scope
    /// at the selected activity.
    /// </summary>
    public abstract class NumericExpressionValidator : IExpressionValidator
    {
        private const string ResultName = "temp0";

        private static readonly SpecialType[] NumericTypes =
        {
            SpecialType.System_SByte, SpecialType.System_Byte, SpecialType.System_Int16, SpecialType.System_UInt16,
            SpecialType.System_Int32, SpecialType.System_UInt32, SpecialType.System_Int64, SpecialType.System_UInt64,
            SpecialType.System_Single, SpecialType.System_Double, SpecialType.System_Decimal,
        };

        private readonly IExpressionCompiler _compiler;

        protected NumericExpressionValidator(IExpressionCompiler compiler)
        {
            _compiler = compiler;
        }

        /// <summary>
        /// With ignoreType, an expression that compiles is valid whatever its type. The errors are the compiler's
        /// messages (null when valid).
        /// </summary>
        public bool ValidateNumericExpression(string expression, object editingContext, out IEnumerable<string> errors, bool ignoreType)
        {
            var context = editingContext as EditingContext;
            var root = context.GetRootModelItem();
            var selected = context?.Items.GetValue<Selection>()?.PrimarySelection ?? root;
            var implementation = root?.GetCurrentValue();

            var namespaces = implementation == null
                ? Enumerable.Empty<string>()
                : TextExpression.GetNamespacesForImplementation(implementation) ?? Enumerable.Empty<string>();
            var variables = (selected?.GetInScopeVariableContext() ?? new Dictionary<string, Type>())
                .Select(variable => Variable.Create(variable.Key, variable.Value, VariableModifiers.None))
                .ToList();
            var assemblyNames = (implementation == null
                    ? Enumerable.Empty<AssemblyReference>()
                    : TextExpression.GetReferencesForImplementation(implementation) ?? Enumerable.Empty<AssemblyReference>())
                .Select(reference => reference.AssemblyName?.Name ?? reference.Assembly?.GetName().Name)
                .Concat(variables.Select(variable => variable.Type.Assembly.GetName().Name))
                .Where(name => name != null)
                .Distinct()
                .ToList();

            var compilation = _compiler.Compile(new[] { expression ?? string.Empty }, namespaces, assemblyNames, variables, out var tree);
            var messages = compilation.GetDiagnostics()
                .Where(diagnostic => diagnostic.Severity == DiagnosticSeverity.Error)
                .Select(diagnostic => diagnostic.GetMessage())
                .ToList();
            if (messages.Count > 0)
            {
                errors = messages;
                return false;
            }

            errors = null;
            return ignoreType || IsNumeric(compilation, tree);
        }

        /// <summary>The type of the local that the compiler declares for the expression.</summary>
        private static bool IsNumeric(Compilation compilation, SyntaxTree tree)
        {
            var model = compilation.GetSemanticModel(tree);
            var result = tree.GetRoot().DescendantNodes()
                .Select(node => model.GetDeclaredSymbol(node) as ILocalSymbol)
                .FirstOrDefault(local => local?.Name == ResultName);
            return result != null && NumericTypes.Contains(result.Type.SpecialType);
        }
    }
}
