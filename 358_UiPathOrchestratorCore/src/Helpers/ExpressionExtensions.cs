using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Core.Helpers
{
    public static class ExpressionExtensions
    {
        /// <summary>
        /// The name of the property a selector such as x =&gt; x.Prop reads.
        /// </summary>
        public static string GetPropertyName<T, TProp>(this Expression<Func<T, TProp>> selector)
            => ExpressionHelpers.GetPropertyName(selector);

        /// <summary>
        /// The properties a chained selector reads, from the parameter outwards: x =&gt;
        /// x.Robot.Name gives Robot, then Name. Anything but a chain of properties throws.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetChainedPropertiesInfo<T, TProp>(this Expression<Func<T, TProp>> selector)
        {
            var body = selector.Body is UnaryExpression unary ? unary.Operand : selector.Body;
            var properties = new List<PropertyInfo>();
            while (body is MemberExpression member && member.Member is PropertyInfo property)
            {
                properties.Insert(0, property);
                body = member.Expression;
            }

            if (properties.Count == 0 || body is not ParameterExpression)
            {
                throw new LocalizedException(ErrorCode.InvalidDataRequest, "ExpressionSelectorError");
            }

            return properties;
        }
    }
}
