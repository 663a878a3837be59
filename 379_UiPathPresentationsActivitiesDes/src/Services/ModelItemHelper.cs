/*
 * Extension helpers that read the design-time expression behind a named property of a workflow
 * model item.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Linq;

namespace UiPath.Presentations.Activities.Design.Services
{
    internal static class ModelItemHelper
    {
        public static bool TryGetModelPropertyExpression(this ModelItem item, string targetPropertyName, out string expr)
        {
            expr = null;
            // Properties are matched by exact, case-sensitive name, and the first match is used.
            var prop = item.Properties.FirstOrDefault(x => x.Name == targetPropertyName);
            if (prop == null)
            {
                // A missing property throws instead of returning false. False is kept for
                // properties that exist but hold an unsupported value.
                throw new ArgumentException($"Could not get the value of property {targetPropertyName}");
            }

            // Succeeds only for an InArgument whose expression is text-based. Literals and other
            // expressions return false.
            if (prop.ComputedValue is InArgument arg && arg.Expression is ITextExpression textExpr)
            {
                expr = textExpr.ExpressionText;
                return true;
            }

            return false;
        }

        public static bool TryGetModelPropertyValue<T>(this ModelItem item, string targetPropertyName, out T targetPropertyValue, Func<string, T> transformFunc = null)
        {
            targetPropertyValue = default(T);
            var prop = item.Properties.FirstOrDefault(x => x.Name == targetPropertyName);
            if (prop == null)
            {
                throw new ArgumentException($"Could not get the value of property {targetPropertyName}");
            }

            // A Literal<T> yields its value directly. A text expression is passed through
            // transformFunc. Any other argument shape returns false.
            if (prop.ComputedValue is InArgument<T> arg)
            {
                if (arg.Expression is Literal<T> constantExpr)
                {
                    targetPropertyValue = constantExpr.Value;
                    return true;
                }

                switch (arg.Expression)
                {
                    case ITextExpression textExpr:
                        targetPropertyValue = transformFunc(textExpr.ExpressionText);
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Parses the expression text as an int. Unparseable text still returns true, with value 0.
        /// Example: "42" gives 42, and "count + 1" gives 0.
        /// </summary>
        public static bool TryGetModelPropertyValue(this ModelItem item, string targetPropertyName, out int targetPropertyValue)
        {
            targetPropertyValue = 0;
            return TryGetModelPropertyValue(item, targetPropertyName, out targetPropertyValue,
                x => int.TryParse(x, out var val) ? val : 0);
        }
    }
}
