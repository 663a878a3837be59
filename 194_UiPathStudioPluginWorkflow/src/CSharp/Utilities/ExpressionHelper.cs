using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation;
using System.Activities.Presentation.Expressions;
using System.ComponentModel;

namespace UiPath.Studio.Plugin.Workflow.CSharp.Utilities
{
    /// <summary>
    /// Reads and retypes the designer's expressions: the text of an expression, whether it is a
    /// location (a reference that can be assigned), and a copy of it with another result type.
    /// </summary>
    internal static class ExpressionHelper
    {
        /// <summary>
        /// A location expression returns a Location&lt;T&gt; (CSharpReference&lt;T&gt;,
        /// VisualBasicReference&lt;T&gt;); a value expression returns T.
        /// </summary>
        public static bool IsGenericLocationExpressionType(ActivityWithResult expression)
        {
            var resultType = expression?.ResultType;
            return resultType != null && resultType.IsGenericType && resultType.GetGenericTypeDefinition() == typeof(Location<>);
        }

        /// <summary>
        /// The text of a text expression; null for any other activity.
        /// </summary>
        public static string GetExpressionString(ActivityWithResult expression)
        {
            return (expression as ITextExpression)?.ExpressionText;
        }

        /// <summary>
        /// Asks the morph helper that the expression's type is registered with
        /// (ExpressionMorphHelperAttribute) for a copy of the expression returning newType. An
        /// expression type with no morph helper is not morphed.
        /// </summary>
        public static bool TryMorphExpression(ActivityWithResult expression, bool isLocationExpression, Type newType, EditingContext context, out ActivityWithResult newExpression)
        {
            newExpression = null;
            if (expression == null)
            {
                return false;
            }

            var expressionType = expression.GetType();
            var attribute = GetMorphHelperAttribute(expressionType);
            if (attribute == null && expressionType.IsGenericType)
            {
                attribute = GetMorphHelperAttribute(expressionType.GetGenericTypeDefinition());
            }

            if (attribute?.ExpressionMorphHelperType == null)
            {
                return false;
            }

            var morphHelper = (ExpressionMorphHelper)Activator.CreateInstance(attribute.ExpressionMorphHelperType);
            return morphHelper.TryMorphExpression(expression, isLocationExpression, newType, context, out newExpression);
        }

        private static ExpressionMorphHelperAttribute GetMorphHelperAttribute(Type type)
        {
            return TypeDescriptor.GetAttributes(type)[typeof(ExpressionMorphHelperAttribute)] as ExpressionMorphHelperAttribute;
        }
    }
}
