/*
 * Changes a workflow argument to a new type while keeping its direction. The argument's current
 * expression is handed to ExpressionHelper, and its converted form is used when one is produced.
 * The result is null when the argument has no expression or its expression type is not generic, so
 * callers must handle null.
 */
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.CSharp.Utilities;
using ExpressionHelper = UiPath.Studio.Plugin.Workflow.CSharp.Utilities.ExpressionHelper;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    internal static class MorphHelpers
    {
        public static Argument MorphArgument(ModelItem originalValue, Type targetType)
        {
            Argument morphedArgument = null;
            var currentValue = (Argument)originalValue.GetCurrentValue();
            var originalExpression = currentValue.Expression;
            // A null expression leaves morphedArgument null, so the method returns null rather
            // than an empty argument of the target type.
            if (originalExpression != null)
            {
                var expressionType = originalExpression.GetType();
                var expressionGenericTypeDefinition =
                    expressionType.IsGenericType ? expressionType.GetGenericTypeDefinition() : null;

                // Only generic expression types are converted; a non-generic expression also leads
                // to a null result.
                if (expressionGenericTypeDefinition != null)
                {
                    var isGenericLocationExpression =
                        ExpressionHelper.IsGenericLocationExpressionType(originalExpression);
                    var editingContext = originalValue.GetEditingContext();

                    // The new argument is created before the conversion is tried, so if
                    // TryMorphExpression fails, the caller still gets an argument of targetType
                    // with the original direction but no expression assigned here.
                    morphedArgument = Argument.Create(targetType, currentValue.Direction);
                    if (ExpressionHelper.TryMorphExpression(originalExpression,
                            isGenericLocationExpression, targetType, editingContext,
                            out var morphedExpression))
                    {
                        morphedArgument.Expression = morphedExpression;
                    }
                }
            }

            return morphedArgument;
        }
    }
}
