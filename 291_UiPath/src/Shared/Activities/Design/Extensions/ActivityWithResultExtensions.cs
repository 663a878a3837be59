/*
 * Extracts a constant design-time value from a workflow expression without running the workflow. A
 * Literal<T> gives its Value directly. Otherwise, a text expression whose tree is a lambda from
 * ActivityContext to T is compiled and invoked with a null context. Every type mismatch or
 * exception ends as false, with value left at default(T).
 */
using System;
using System.Activities;
using System.Activities.Expressions;

namespace UiPath.Shared.Activities.Design.Extensions
{
    public static class ActivityWithResultExtensions
    {
        public static bool TryGetDefaultExpressionValue<T>(this ActivityWithResult expression, out T value)
        {
            value = default(T);

            //default handling for literals
            if (expression is Literal<T> literal)
            {
                value = literal.Value;
                return true;
            }
            else
            {
                //to handle default expression as VariableReference
                if (expression is ITextExpression variable && TryGetExpressionValue(variable, out value))
                {
                   return true;
                }
            }

            return false;
        }

        private static bool TryGetExpressionValue<T>(ITextExpression variable, out T value)
        {
            value = default(T);
            if (variable == null)
            {
                return false;
            }

            try
            {
                // Only a tree typed exactly as Func<ActivityContext, T> qualifies; a tree with any
                // other result type returns false.
                if(!(variable.GetExpressionTree() is System.Linq.Expressions.Expression<System.Func<ActivityContext, T>> func))
                {
                    return false;
                }

                var compiled = func.Compile();
                value = compiled(null); //as this is a literal, ActivityContext will not be used
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
