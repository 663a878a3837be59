using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    /// <summary>
    /// Reads and writes a workbook variable's options through its default value, an object creation
    /// of the workbook type (TokenizableTypeInfo): the constructor's arguments stand in the order of
    /// the type's ConstructorArgumentsMap, whose keys are the option names.
    /// </summary>
    public static class WorkspaceHelper
    {
        /// <summary>
        /// The constructor arguments of an object creation of the given type, by option name. A
        /// string literal's token holds its unescaped text; any other argument keeps its expression.
        /// Empty when the expression is no such object creation.
        /// </summary>
        public static Dictionary<string, ExpressionToken> GetExpressionTokens(string expression, ActivityBuilder builder, TokenizableTypeInfo typeInfo, IExpressionTokenizer tokenizer)
        {
            var result = new Dictionary<string, ExpressionToken>();
            if (string.IsNullOrWhiteSpace(expression) || typeInfo?.ConstructorArgumentsMap == null || tokenizer == null)
            {
                return result;
            }

            var creation = tokenizer.GetIdentifierAndLiteralList(expression, GetContext(builder))
                .FirstOrDefault(token => token.Type == TokenType.ObjectCreation && token.DepthLevel == 0);
            if (creation == null || !IsConstructorName(creation.StringRepresentation, typeInfo.ConstructorName))
            {
                return result;
            }

            var arguments = creation.ArgumentExpressions ?? new string[0];
            for (var i = 0; i < arguments.Length && i < typeInfo.ConstructorArgumentsMap.Count; i++)
            {
                var argument = arguments[i]?.Trim();
                var isString = tokenizer.TryGetStringLiteral(argument, out var literal);
                result[typeInfo.ConstructorArgumentsMap[i].Key] = new ExpressionToken
                {
                    StringRepresentation = isString ? literal : argument,
                    Type = isString || IsLiteral(argument) ? TokenType.LiteralUsage : TokenType.Expression,
                    ExpressionType = isString ? typeof(string) : null,
                };
            }

            return result;
        }

        /// <summary>
        /// The options of a workbook variable from its default value; null when the value is no
        /// object creation of the workbook type.
        /// </summary>
        public static BusinessWorkbookOptions GetWorkbookOptions(string expression, string variableName, IExpressionTokenizer tokenizer, TokenizableTypeInfo typeInfo, ActivityBuilder builder)
        {
            var tokens = GetExpressionTokens(expression, builder, typeInfo, tokenizer);
            if (tokens.Count == 0)
            {
                return null;
            }

            var options = new BusinessWorkbookOptions { NameForLater = variableName };
            foreach (var token in tokens)
            {
                if (token.Value.Type == TokenType.LiteralUsage)
                {
                    options.SetProperty(token.Key, token.Value.StringRepresentation);
                }
            }

            return options;
        }

        public static BusinessWorkbookOptions GetWorkspaceOptions(string expression, string variableName, IExpressionTokenizer tokenizer, TokenizableTypeInfo typeInfo)
        {
            return GetWorkbookOptions(expression, variableName, tokenizer, typeInfo, null);
        }

        /// <summary>
        /// The options of the workflow's workspace: the first workbook variable of the root
        /// activity whose options mark it as the workspace; null when there is none.
        /// </summary>
        public static BusinessWorkbookOptions GetWorkspaceOptions(ActivityBuilder builder, IExpressionTokenizer tokenizer, TokenizableTypeInfo typeInfo)
        {
            var variables = builder?.Implementation?.GetVariableCollection();
            if (variables == null)
            {
                return null;
            }

            return variables.Where(variable => IsWorkbookVariable(variable.Type, typeInfo))
                            .Select(variable => GetWorkbookOptions(variable.GetDefaultExpression(), variable.Name, tokenizer, typeInfo, builder))
                            .FirstOrDefault(options => options?.IsWorkspace == true);
        }

        /// <summary>
        /// The workbook type's object creation that holds the options, each argument in the order
        /// of the constructor's argument map.
        /// </summary>
        public static string GetConstructorExpression(BusinessWorkbookOptions options, IExpressionTokenizer tokenizer, TokenizableTypeInfo typeInfo)
        {
            var arguments = typeInfo.ConstructorArgumentsMap
                .Select(argument => new KeyValuePair<string, object>(argument.Value, options.GetProperty(argument.Key)));
            return tokenizer.GetAsObjectCreationExpression(typeInfo.ConstructorName, arguments);
        }

        /// <summary>
        /// Writes the options into the workspace variable of the designer's workflow, through the
        /// model so that the change can be undone.
        /// </summary>
        public static void UpdateWorkspaceOptions(IDesignerOwner designerOwner, BusinessWorkbookOptions options, IExpressionTokenizer tokenizer, TokenizableTypeInfo typeInfo)
        {
            var builder = designerOwner.GetActivityBuilder();
            var workspaceVariable = designerOwner.GetRootVariables()
                .FirstOrDefault(item => item.GetCurrentValue() is Variable variable
                                        && IsWorkbookVariable(variable.Type, typeInfo)
                                        && GetWorkbookOptions(variable.GetDefaultExpression(), variable.Name, tokenizer, typeInfo, builder)?.IsWorkspace == true);
            if (workspaceVariable?.GetCurrentValue() is not Variable current)
            {
                return;
            }

            var expression = GetConstructorExpression(options, tokenizer, typeInfo);
            workspaceVariable.Properties[nameof(Variable.Default)]?.SetValue(
                VariableExtensions.CreateExpressionValue(current.Type, expression, tokenizer.ExpressionLanguage));
        }

        /// <summary>
        /// The name that a workbook is shown and inserted under. The snapshot holds no text that
        /// marks a workbook saved (or not) automatically, so the name stands as it is.
        /// </summary>
        public static string GetUpdatedWorkbookDisplayName(string name, bool autoSave)
        {
            return name;
        }

        private static bool IsWorkbookVariable(Type variableType, TokenizableTypeInfo typeInfo)
        {
            var workbookType = Type.GetType(typeInfo.TypeName);
            return variableType != null && (workbookType == null
                ? TypeNameOf(typeInfo.TypeName) == variableType.FullName
                : workbookType.IsAssignableFrom(variableType));
        }

        private static string TypeNameOf(string assemblyQualifiedName) => assemblyQualifiedName?.Split(',')[0].Trim();

        private static bool IsConstructorName(string typeName, string constructorName)
        {
            if (string.IsNullOrEmpty(typeName) || string.IsNullOrEmpty(constructorName))
            {
                return false;
            }

            var name = typeName.Trim();
            return name == constructorName || name.EndsWith("." + constructorName, StringComparison.Ordinal);
        }

        private static bool IsLiteral(string argument)
        {
            return bool.TryParse(argument, out _)
                || double.TryParse(argument, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out _)
                || string.Equals(argument, "null", StringComparison.OrdinalIgnoreCase)
                || string.Equals(argument, "Nothing", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The workflow's arguments and root variables with their types.</summary>
        private static IReadOnlyDictionary<string, Type> GetContext(ActivityBuilder builder)
        {
            var context = new Dictionary<string, Type>();
            if (builder == null)
            {
                return context;
            }

            foreach (var property in builder.Properties.Where(p => !string.IsNullOrEmpty(p.Name)))
            {
                context[property.Name] = property.Type;
            }

            foreach (var variable in builder.Implementation?.GetVariableCollection() ?? Enumerable.Empty<Variable>())
            {
                if (!string.IsNullOrEmpty(variable.Name))
                {
                    context[variable.Name] = variable.Type;
                }
            }

            return context;
        }
    }
}
