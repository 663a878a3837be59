/*
 * Helpers that build and read the expression activities behind workflow variables and arguments,
 * in either Visual Basic or C#. They choose between the value and reference expression types, turn
 * a variable's default activity into expression text, create default-value expressions from text,
 * and check argument names. The type chooser returns open generic types, which callers must close
 * over the variable's type before creating an instance.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Extensions
{
    internal static class VariableExtensions
    {
        /// <summary>
        /// The argument is typed with the variable's type, and its expression is created by passing
        /// the variable's name to expressionType's constructor. expressionType must be a closed
        /// type that takes one string. If the instance is not an ActivityWithResult, the `as` cast
        /// leaves Expression null.
        /// </summary>
        public static Argument CreateArgument(this Variable variable, Type expressionType, ArgumentDirection direction)
        {
            var argument = Argument.Create(variable.Type, direction);
            var expression = Activator.CreateInstance(expressionType, variable.Name);
            argument.Expression = expression as ActivityWithResult;
            return argument;
        }

        /// <summary>
        /// In arguments read a value and get the Value expression type. Out and InOut both fall to
        /// the reference type, because they have to be assignable. The result is an open generic
        /// type definition.
        /// </summary>
        public static Type GetArgumentTypeFromDirection(ArgumentDirection direction, ExpressionLanguage expressionLanguage)
        {
            return direction switch
            {
                ArgumentDirection.In => GetValueType(expressionLanguage),
                _ => GetReferenceType(expressionLanguage)
            };
        }
        /// <summary>
        /// Any language other than Visual Basic or C# throws NotImplementedException, with the
        /// language name as the message.
        /// </summary>
        private static Type GetValueType(ExpressionLanguage expressionLanguage) =>
            expressionLanguage switch
            {
                ExpressionLanguage.VisualBasic => typeof(Microsoft.VisualBasic.Activities.VisualBasicValue<>),
                ExpressionLanguage.CSharp => typeof(Microsoft.CSharp.Activities.CSharpValue<>),
                _ => throw new NotImplementedException(expressionLanguage.ToString())
            };

        private static Type GetReferenceType(ExpressionLanguage expressionLanguage) =>
            expressionLanguage switch
            {
                ExpressionLanguage.VisualBasic => typeof(Microsoft.VisualBasic.Activities.VisualBasicReference<>),
                ExpressionLanguage.CSharp => typeof(Microsoft.CSharp.Activities.CSharpReference<>),
                _ => throw new NotImplementedException(expressionLanguage.ToString())
            };

        public static string GetDefaultExpression(this Variable variable, bool addQuotesWhenLiteralString = false)
        {
            var defaultValue = variable.Default;
            // A variable with no Default yields null, even though the null-forgiving operator
            // hides this from callers.
            return defaultValue?.GetDefaultExpression(addQuotesWhenLiteralString)!;
        }

        /// <summary>
        /// Checks the input in a fixed order: text expressions give their source text, then string
        /// literals, then anything else gives ToString(). A null input returns null.
        /// </summary>
        public static string? GetDefaultExpression(this ActivityWithResult activityWithResult,
            bool addQuotesWhenLiteralString = false)
        {
            if (activityWithResult is ITextExpression textExpression)
            {
                return textExpression.ExpressionText;
            }

            if (activityWithResult is Literal<string> literal)
            {
                if (!addQuotesWhenLiteralString) return literal.Value;
                if (literal.Value == null) return null;
                // Example: a literal abc with quoting on returns "abc" with the quote marks
                // included. A null literal stays null rather than becoming a pair of empty quotes.
                return "\"" + literal.Value + "\"";
            }

            return activityWithResult?.ToString();
        }

        public static void SetDefaultExpression(this Variable variable, string expression, ExpressionLanguage language = ExpressionLanguage.VisualBasic)
        {
            // Any language other than Visual Basic gets the C# value type here, unlike
            // GetValueType, which throws for unknown languages.
            Type activityWithResultType = language == ExpressionLanguage.VisualBasic
                ? typeof(Microsoft.VisualBasic.Activities.VisualBasicValue<>).MakeGenericType(variable.Type)
                : typeof(Microsoft.CSharp.Activities.CSharpValue<>).MakeGenericType(variable.Type);

            variable.Default = (ActivityWithResult)Activator.CreateInstance(activityWithResultType, expression);
        }
        
        public static ActivityWithResult CreateExpressionValue(Type type, string expression, ExpressionLanguage language = ExpressionLanguage.VisualBasic)
        {
            Type activityWithResultType = language == ExpressionLanguage.VisualBasic
                ? typeof(Microsoft.VisualBasic.Activities.VisualBasicValue<>).MakeGenericType(type)
                : typeof(Microsoft.CSharp.Activities.CSharpValue<>).MakeGenericType(type);

            // Same construction as SetDefaultExpression, but the new expression is returned for
            // the caller to assign instead of being stored on a variable.
            return (ActivityWithResult)Activator.CreateInstance(activityWithResultType, expression);
        }
        
        public static void ThrowOnInvalidNameForArgument(string name)
        {
            try
            {
                VBIdentifierName.ThrowOnInvalidXamlName(name);
            }
            catch (Exception ex)
            {
                // Whatever the validator throws is wrapped in a FormatException. The localized
                // message gets the offending name, and the original exception is kept as
                // InnerException.
                throw new FormatException(string.Format(LocalizationResources.ExceptionMessages.InvalidArgumentName, name), ex);
            }
        }
    }
}
