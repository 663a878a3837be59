/*
 * Expression-tree helpers. One builds a compiled getter for each public property of a type, keyed
 * by property name; the other extracts the member name from a selector lambda.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UiPath.Core.Helpers
{
    public static class ExpressionHelpers
    {
        public static Dictionary<string, Delegate> GetPropertyDelegates<T>()
        {
            var type = typeof(T);
            var properties = type.GetProperties();

            var parameter = Expression.Parameter(type);
            var dictionary = new Dictionary<string, Delegate>();

            foreach (var propertyInfo in properties)
            {
                // The conversion to object boxes value-type properties, so every delegate fits the
                // one Func<T, object> signature.
                var property = Expression.Convert(Expression.Property(parameter, propertyInfo), typeof(object));
                var expression = Expression.Lambda(typeof(Func<T, object>), property, parameter);
                dictionary.Add(propertyInfo.Name, expression.Compile());
            }

            return dictionary;
        }

        /// <summary>
        /// Example: x =&gt; x.Name returns "Name".
        /// </summary>
        public static string GetPropertyName<T, TProp>(Expression<Func<T, TProp>> selector)
        {
            var body = selector.Body as MemberExpression;
            // A selector whose result is converted, such as x => (object)x.Id, arrives wrapped in
            // a unary Convert node. The member access is then read from its operand, giving "Id".
            var body2 = selector.Body as UnaryExpression;

            if (body == null)
            {
                body = body2?.Operand as MemberExpression;
            }

            if (body == null)
            {
                // Any other body, such as a method call or a constant, throws.
                throw new Exception("Could not get selector from specified expression.");
            }

            var prop = body.Member;
            var name = prop.Name;

            return name;
        }
    }
}
