/*
 * Reflection and expression-tree utilities: compiled property getters, detection of navigation
 * properties pointing at Abp entities, member names from selector lambdas, and SQL WHERE text from
 * simple comparison lambdas. The SQL path is recursive: GetSqlWhereClauses hands each lambda body
 * to GetSqlWhereClause, which unwraps conversions, wraps negations in NOT (...), and renders a
 * binary comparison as a bracketed column name, an operator and a literal. Anything else, such as
 * an && or || combination or a non-constant right side, throws NotImplementedException.
 */
namespace UiPath.Orchestrator.Core.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    using Abp.Domain.Entities;

    using UiPath.Orchestrator.Core.Exceptions;
    using UiPath.Orchestrator.Resources.Enums;

    public static class ExpressionHelpers
    {
        /// <summary>
        /// Builds one compiled getter per public property of T, keyed by property name and all
        /// sharing one parameter expression; compiling is costly, so callers should cache the
        /// result.
        /// </summary>
        public static Dictionary<string, Delegate> GetPropertyDelegates<T>()
        {
            var type = typeof(T);
            PropertyInfo[] properties = type.GetProperties();
            ParameterExpression arg = Expression.Parameter(type);
            Dictionary<string, Delegate> propertySelectors = new Dictionary<string, Delegate>();
            foreach (var property in properties)
            {
                // Dictionary.Add throws if two returned properties share a name, as when a derived
                // class hides an inherited property.
                propertySelectors.Add(property.Name, GetPropertyDelegate<T>(property, arg));
            }

            return propertySelectors;
        }

        public static Delegate GetPropertyDelegate<T>(PropertyInfo prop, ParameterExpression arg)
        {
            // The read is converted to object so one delegate type, Func<T, object>, fits every
            // property; value-type results come back boxed.
            var propExpr = Expression.Convert(Expression.Property(arg, prop), typeof(object));
            return Expression.Lambda(typeof(Func<T, object>), propExpr, arg).Compile();
        }

        /// <summary>
        /// True when the property type implements IEntity&lt;&gt;, or implements
        /// IEnumerable&lt;&gt; while its first generic argument implements IEntity&lt;&gt;. E.g.
        /// List&lt;User&gt; with User implementing IEntity&lt;long&gt;: List&lt;User&gt; implements
        /// IEnumerable&lt;User&gt;, and User's interfaces include IEntity&lt;long&gt;, so true.
        /// Only implemented interfaces are examined, not the property type itself.
        /// </summary>
        public static bool IsNavigationProperty(PropertyInfo prop)
        {
            var interfaces = prop.PropertyType.GetInterfaces();
            // Only the first generic argument of the property type is inspected, e.g. User for
            // List<User>; a non-generic type contributes no argument interfaces.
            var genericTypeArgsInterfaces = prop.PropertyType.GenericTypeArguments.Length == 0
                ? Array.Empty<Type>()
                : prop.PropertyType.GenericTypeArguments[0].GetInterfaces();
            return interfaces.Any(x => IsNavigationProperty(x, genericTypeArgsInterfaces));
        }

        public static bool IsNavigationProperty(Type type, Type[] genericTypeArgs)
        {
            if (type.IsGenericType)
            {
                var genericTypeDef = type.GetGenericTypeDefinition();
                if (genericTypeDef == typeof(IEntity<>))
                {
                    return true;
                }

                if (genericTypeDef == typeof(IEnumerable<>))
                {
                    if (genericTypeArgs.Any(c => c.IsGenericType && c.GetGenericTypeDefinition() == typeof(IEntity<>)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Accepts x =&gt; x.Name and boxed forms such as x =&gt; (object)x.Id, where the member
        /// access sits under a Convert node; any other body throws a localized invalid-request
        /// error. Only the outermost member name is returned, so x =&gt; x.A.B gives "B".
        /// </summary>
        public static string GetPropertyName<T, TProp>(Expression<Func<T, TProp>> selector)
        {
            var memberExpression = selector.Body as MemberExpression;
            var unaryExpression = selector.Body as UnaryExpression;
            if (memberExpression == null)
            {
                memberExpression = unaryExpression?.Operand as MemberExpression;
            }

            if (memberExpression == null)
            {
                throw new LocalizedException(
                    ErrorCode.InvalidDataRequest,
                    "ExpressionSelectorError");
            }

            return memberExpression.Member.Name;
        }

        /// <summary>
        /// Char, Boolean and nullable numerics count as non-numeric, since Type.GetTypeCode of int?
        /// is Object; an enum reports its underlying integer code and so counts as numeric.
        /// </summary>
        public static bool IsNumericType(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Strips lambda and unary nodes down to a member access and returns its name, so x =&gt;
        /// !x.Flag also gives "Flag"; any other node type throws.
        /// </summary>
        public static string ExpressionFieldName(Expression ex)
        {
            var lambdaExpression = ex as LambdaExpression;
            if (lambdaExpression != null) return ExpressionFieldName(lambdaExpression.Body);

            var memberExpression = ex as MemberExpression;
            if (memberExpression != null) return memberExpression.Member.Name;

            var unaryExpression = ex as UnaryExpression;
            if (unaryExpression != null) return ExpressionFieldName(unaryExpression.Operand);

            throw new NotImplementedException(string.Format("Not implemented parsing expression: {0}: {1}", ex.NodeType, ex));
        }

        public static IEnumerable<string> GetSqlWhereClauses<T>(params Expression<Func<T, bool>>[] expressions)
        {
            List<string> result = new List<string>(expressions.Length);
            foreach (var expression in expressions)
            {
                var lambdaExpression = expression as LambdaExpression;
                if (lambdaExpression != null)
                {
                    result.Add(GetSqlWhereClause(lambdaExpression.Body));
                }
                else
                {
                    throw new NotImplementedException(string.Format("Expression {0} of type {1} is not supported", expression, expression.NodeType));
                }
            }

            return result;
        }

        private static string GetSqlWhereClause(Expression ex)
        {
            var unaryExpression = ex as UnaryExpression;
            // Conversions are unwrapped; a negation wraps the operand's text in NOT (...).
            if (unaryExpression != null)
            {
                return unaryExpression.NodeType == ExpressionType.Not
                    ? "NOT (" + GetSqlWhereClause(unaryExpression.Operand) + ")"
                    : GetSqlWhereClause(unaryExpression.Operand);
            }

            var binaryExpression = ex as BinaryExpression;
            if (binaryExpression != null)
            {
                var expType = binaryExpression.NodeType;

                // The left side must reduce to a member name; a constant-first comparison such as
                // 5 < x.Id throws here.
                var fieldName = ExpressionFieldName(binaryExpression.Left);

                var constExpr = binaryExpression.Right as ConstantExpression;
                // Only literal constants pass: a captured local, as in x => x.Id == id, compiles
                // to a field read on a closure rather than a ConstantExpression and throws.
                if (constExpr == null)
                {
                    throw new NotImplementedException("Right branch of the binary expression is not a constant expression");
                }

                // E.g. x => x.Name == "O'Brien" gives [Name]='O''Brien', and x => x.Count >= 3
                // gives [Count]>=3.
                return "[" + fieldName + "]" + ConvertOperationTypeToSqlComparisonOperator(expType) + ConvertConstantExpressionToSqlConstant(constExpr);
            }

            throw new NotImplementedException(string.Format("Expression {0} of type {1} is not supported", ex, ex.NodeType));
        }

        private static string ConvertOperationTypeToSqlComparisonOperator(ExpressionType expressionType)
        {
            switch (expressionType)
            {
                case ExpressionType.LessThan:
                    return "<";
                case ExpressionType.LessThanOrEqual:
                    return "<=";
                case ExpressionType.GreaterThan:
                    return ">";
                case ExpressionType.GreaterThanOrEqual:
                    return ">=";
                case ExpressionType.Equal:
                    return "=";
                case ExpressionType.NotEqual:
                    return "<>";
                default:
                    throw new NotImplementedException(string.Format("ExpressionType {0} is not supported", expressionType));
            }
        }

        private static string ConvertConstantExpressionToSqlConstant(ConstantExpression cex)
        {
            if (cex.Type == typeof(string))
            {
                // Single quotes are doubled as SQL string literals need; a null string renders as
                // the empty literal ''.
                return string.Format("'{0}'", cex.Value?.ToString().Replace("'", "''"));
            }

            if (IsNumericType(cex.Type) || cex.Type.IsEnum)
            {
                // Values are formatted with the current culture, and an enum value renders as its
                // member name rather than its number.
                return string.Format("{0}", cex.Value);
            }

            throw new NotImplementedException(string.Format("Value of type {0} is not supported", cex.Type));
        }
    }
}
