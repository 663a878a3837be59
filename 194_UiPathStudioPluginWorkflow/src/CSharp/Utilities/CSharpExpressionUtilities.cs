using System;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace UiPath.Studio.Plugin.Workflow.CSharp.Utilities
{
    /// <summary>
    /// Checks on the C# expressions of the designer.
    /// </summary>
    internal static class CSharpExpressionUtilities
    {
        /// <summary>
        /// Whether the value of the declaration (the expression under validation) can be assigned
        /// to: a variable, a parameter, a field that is not read-only, a property with a setter or
        /// an element of an array or indexer with a setter.
        /// </summary>
        public static bool IsLocation(SemanticModel semanticModel, LocalDeclarationStatementSyntax declaration, Type targetType, out string error)
        {
            error = null;
            var expression = declaration?.Declaration.Variables.FirstOrDefaultValue();
            if (expression == null)
            {
                error = "The expression is empty.";
                return false;
            }

            var symbol = semanticModel.GetSymbolInfo(expression).Symbol;
            var isLocation = symbol switch
            {
                ILocalSymbol local => !local.IsConst,
                IParameterSymbol => true,
                IFieldSymbol field => !field.IsReadOnly && !field.IsConst,
                IPropertySymbol property => !property.IsReadOnly,
                _ => expression is ElementAccessExpressionSyntax && semanticModel.GetTypeInfo(expression).Type != null,
            };

            if (!isLocation)
            {
                error = $"'{expression}' can't be assigned to.";
            }

            return isLocation;
        }

        private static ExpressionSyntax FirstOrDefaultValue(this SeparatedSyntaxList<VariableDeclaratorSyntax> variables)
        {
            return variables.Count == 0 ? null : variables[variables.Count - 1].Initializer?.Value;
        }
    }
}
