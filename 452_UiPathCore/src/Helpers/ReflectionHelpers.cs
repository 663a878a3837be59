/*
 * Walks property chains. GetChainedPropertiesInfo turns a lambda such as x => x.A.B into the
 * PropertyInfo sequence [A, B]. GetNestedPropertiesValue then reads that sequence from an object
 * one step at a time, stopping at the first null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;


namespace UiPath.Core.Helpers
{
    public static class ReflectionHelpers
    {
        public static object GetNestedPropertiesValue(this object obj, IEnumerable<PropertyInfo> propertiesInfo)
        {
            // Example: for the chain [A, B], if A is null then B is never read and null is
            // returned; if all values are present, the value of B is returned.
            foreach (var propertyInfo in propertiesInfo)
            {
                if (obj == null)
                {
                    break;
                }
                obj = propertyInfo.GetValue(obj);
            }

            return obj;
        }

        public static IEnumerable<PropertyInfo> GetChainedPropertiesInfo(Expression lambdaExpression)
        {
            IList<PropertyInfo> propertiesInfo = new List<PropertyInfo>();
            var expression = lambdaExpression;
            // Collects properties from the outermost access inward, rebuilding a lambda around the
            // inner expression after each step, and reverses the list at the end.
            while (true)
            {
                switch (expression.NodeType)
                {
                    case ExpressionType.Lambda:
                        expression = ((LambdaExpression)expression).Body;
                        continue;
                    case ExpressionType.MemberAccess:
                        // A field access adds a null entry, because its member is not a
                        // PropertyInfo.
                        var property = ((MemberExpression)expression).Member as PropertyInfo;
                        propertiesInfo.Add(property);
                        var memberExpression = (MemberExpression)expression;
                        // Reaching the lambda parameter means the whole chain has been collected.
                        if (memberExpression.Expression.NodeType == ExpressionType.Parameter)
                        {
                            break;
                        }

                        // Trace for x => x.A.B: B is added, then x.A is wrapped in a new lambda
                        // over x. On the next pass A is added and its target is x, so the loop
                        // ends and the reversal gives [A, B].
                        var parameter = GetParameterExpression(memberExpression.Expression);
                        if (parameter == null)
                        {
                            // A chain that does not end in a parameter keeps only the properties
                            // gathered so far.
                            break;
                        }

                        expression = Expression.Lambda(memberExpression.Expression, parameter);
                        continue;
                    default:
                        // Any other node, such as a method call or a cast, makes the whole result
                        // null.
                        return null;
                }

                break;
            }

            return propertiesInfo.Reverse();
        }

        /// <summary>
        /// Follows member accesses inward to the root. It returns null when the root is not a
        /// parameter, for example a captured variable's member, which ends in a constant.
        /// </summary>
        private static ParameterExpression GetParameterExpression(Expression expression)
        {
            while (expression.NodeType == ExpressionType.MemberAccess)
            {
                expression = ((MemberExpression)expression).Expression;
            }

            if (expression.NodeType != ExpressionType.Parameter)
            {
                return null;
            }

            return (ParameterExpression)expression;
        }
    }
}
