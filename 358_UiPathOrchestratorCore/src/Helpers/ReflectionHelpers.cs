/*
 * Reflection helpers that walk property chains, read attribute values and constants, and test
 * generic interface implementation. GetChainedPropertiesInfo turns a lambda like o =>
 * o.Customer.Address.Country into the ordered list [Customer, Address, Country], which
 * GetNestedPropertiesValue then follows on an object, stopping at the first null.
 * GetNestedPropertyValue does the same walk from a dotted string instead of an expression.
 */
namespace UiPath.Orchestrator.Core.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    public static class ReflectionHelpers
    {
        /// <summary>
        /// Crawl through the object's properties to get actual value
        /// e.g. o.Customer.Address.Country
        /// </summary>
        public static object GetNestedPropertiesValue(this object obj, IEnumerable<PropertyInfo> propertiesInfo)
        {
            foreach (var property in propertiesInfo)
            {
                // A null link ends the walk and null is returned, e.g. a null Customer yields null
                // instead of throwing on Address.
                if (obj == null)
                {
                    break;
                }

                obj = property.GetValue(obj);
            }

            return obj;
        }

        /// <summary>
        /// Walks from the outermost member inward, so properties are collected last-first and
        /// reversed at the end. Returns null when the body is not a member access, e.g. a method
        /// call or a Convert node from boxing.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetChainedPropertiesInfo(Expression lambdaExpression)
        {
            IList<PropertyInfo> properties = new List<PropertyInfo>();
            Expression expression = lambdaExpression;

            while (true)
            {
                switch (expression.NodeType)
                {
                    case ExpressionType.Lambda:
                        expression = ((LambdaExpression)expression).Body;
                        continue;
                    case ExpressionType.MemberAccess:
                        break;
                    default:
                        return null;
                }

                properties.Add(((MemberExpression)expression).Member as PropertyInfo);

                var memberExpression = (MemberExpression)expression;
                // Stops once the member hangs directly off the lambda parameter, which is the
                // start of the chain.
                if (memberExpression.Expression.NodeType == ExpressionType.Parameter)
                {
                    break;
                }

                // The inner access is rewrapped as a lambda over its root parameter so the next
                // pass handles it; if the root is not a parameter, e.g. a captured closure
                // constant, the members gathered so far are returned.
                var parameterExpression = GetParameterExpression(memberExpression.Expression);
                if (parameterExpression == null)
                {
                    break;
                }

                expression = Expression.Lambda(memberExpression.Expression, parameterExpression);
            }

            return properties.Reverse();
        }

        public static TValue GetAttributeValue<TAttribute, TValue>(
            this Type type,
            Func<TAttribute, TValue> valueSelector)
            where TAttribute : Attribute
        {
            // Only the first matching attribute, inherited ones included, is used; with none,
            // default(TValue) comes back, which looks the same as a selector returning default.
            if (type.GetCustomAttributes(typeof(TAttribute), inherit: true).FirstOrDefault() is TAttribute att)
            {
                return valueSelector(att);
            }

            return default;
        }

        public static bool TryGetAttributeValue<TAttribute, TValue>(
            this PropertyInfo property,
            Func<TAttribute, TValue> valueSelector,
            out TValue value)
            where TAttribute : Attribute
        {
            // Unlike GetAttributeValue, the bool result separates a missing attribute from an
            // attribute whose selected value is default.
            if (property.GetCustomAttributes(typeof(TAttribute), inherit: true).FirstOrDefault() is TAttribute att)
            {
                value = valueSelector(att);
                return true;
            }

            value = default;
            return false;
        }

        public static IEnumerable<T> GetAllPublicConstantValues<T>(this Type type)
        {
            // IsLiteral without IsInitOnly keeps const fields and drops static readonly ones, and
            // FlattenHierarchy adds public constants of base classes. The field type must be
            // exactly T, so an int constant is skipped when T is long.
            return type
                .GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .Where(fi => fi.IsLiteral && !fi.IsInitOnly && fi.FieldType == typeof(T))
                .Select(x => (T)x.GetRawConstantValue());
        }

        public static object GetPropertyValue(this object instance, string propertyName)
        {
            PropertyInfo prop = instance.GetType().GetProperty(propertyName);
            // Null is returned both for an unknown name and for a property whose value is null;
            // callers cannot tell the two apart.
            if (prop == null)
            {
                // Property not found
                return null;
            }

            return instance.GetNestedPropertiesValue(new[] { prop });
        }

        public static object GetNestedPropertyValue(this object obj, string propName)
        {
            if (obj == null)
            {
                return null;
            }

            // Each part is looked up on the runtime type of the current value, e.g.
            // "Customer.Address" reads Customer, then Address on whatever type Customer holds; a
            // null link or unknown name yields null.
            string[] nameParts = propName.Split('.');

            // include non-dotted property, since it falls under single-name case
            if (nameParts.Length == 1)
            {
                PropertyInfo singlePi = obj.GetType().GetProperty(propName);
                return singlePi?.GetValue(obj, null);
            }

            foreach (var part in nameParts)
            {
                if (obj == null)
                {
                    return null;
                }

                Type type = obj.GetType();
                PropertyInfo info = type.GetProperty(part);
                if (info == null)
                {
                    // Property not found
                    return null;
                }

                obj = info.GetValue(obj, null);
            }

            return obj;
        }

        /// <summary>
        /// Compares open generic definitions only, so interfaceType must be like
        /// typeof(IEnumerable&lt;&gt;); a non-generic interface never matches because only generic
        /// interfaces are considered.
        /// </summary>
        public static bool ImplementsInterface(this Type objectType, Type interfaceType)
        {
            return objectType.GetInterfaces().Any(
                x => x.IsGenericType
                     && x.GetGenericTypeDefinition() == interfaceType);
        }

        /// <summary>
        /// Also requires exactly one type argument that itself passes the same open-generic test:
        /// List&lt;User&gt; with IEnumerable&lt;&gt; and IEntity&lt;&gt; is true when User
        /// implements IEntity&lt;long&gt;.
        /// </summary>
        public static bool ImplementsInterface(this Type objectType, Type interfaceType, Type argumentInterface)
        {
            return objectType.GetInterfaces().Any(
                x => x.IsGenericType
                     && x.GetGenericTypeDefinition() == interfaceType
                     && x.GetGenericArguments().Length == 1
                     && x.GetGenericArguments()[0].ImplementsInterface(argumentInterface));
        }

        /// <summary>
        /// Descends through member accesses to the root; null when that root is anything but a
        /// parameter, such as the constant holding a closure.
        /// </summary>
        private static ParameterExpression GetParameterExpression(Expression expression)
        {
            while (expression.NodeType == ExpressionType.MemberAccess)
            {
                expression = ((MemberExpression)expression).Expression;
            }

            return expression.NodeType == ExpressionType.Parameter ? (ParameterExpression)expression : null;
        }
    }
}
