using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UiPath.Activities.System.Collections.Filters
{
    // The collection filter's settings, as Filter Collection keeps them: conditions on the items
    // (or on their properties, by path), joined by And or Or.

    public enum FilterLogicalOperator { And, Or }

    public enum FilterAction { KeepMatchingElementsOnly, RemoveMatchingElements }

    public class CollectionFilterSettings
    {
        public FilterLogicalOperator LogicalOperator { get; set; }

        public List<Filter> Filters { get; set; } = new List<Filter>();
    }

    /// <summary>One condition: a criterion (the item or a property path), an operator and a value.</summary>
    public abstract class Filter
    {
        protected Filter(object criteria, object @operator)
        {
            Criteria = criteria;
            Operator = @operator;
        }

        public object Criteria { get; set; }

        public object Operator { get; set; }

        public abstract object ValueAsObject { get; }
    }

    public class Filter<T> : Filter
    {
        public Filter(object criteria, object @operator, object value) : base(criteria, @operator)
        {
            Value = value;
        }

        public object Value { get; set; }

        public override object ValueAsObject => Value;
    }

    /// <summary>An operator that the filter offers for a type.</summary>
    public class FilterOperator
    {
        public FilterOperator(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; }
    }

    /// <summary>A property path of an item type that a condition can test, with its type.</summary>
    public class FilterableProperty
    {
        public string RecursiveName { get; set; }

        public Type SimpleType { get; set; }
    }

    public static class FilterTypeExtensions
    {
        private const int MaximumDepth = 3;

        /// <summary>Strings, primitives, enums, decimals, dates, time spans and guids (nullable or not).</summary>
        public static bool IsSimpleType(this Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        /// <summary>The readable public properties of simple types, by dotted path, down to a few levels.</summary>
        public static IEnumerable<FilterableProperty> GetFilterablePropertiesRecursive(this Type type)
        {
            return GetFilterableProperties(type, string.Empty, 0);
        }

        private static IEnumerable<FilterableProperty> GetFilterableProperties(Type type, string prefix, int depth)
        {
            if (depth >= MaximumDepth)
                yield break;
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                    continue;
                var name = prefix + property.Name;
                if (property.PropertyType.IsSimpleType())
                    yield return new FilterableProperty { RecursiveName = name, SimpleType = property.PropertyType };
                else if (!typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
                    foreach (var inner in GetFilterableProperties(property.PropertyType, name + ".", depth + 1))
                        yield return inner;
            }
        }

        /// <summary>The operators that a condition on a value of this type offers.</summary>
        public static List<FilterOperator> GetOperators(this Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            var operators = new List<FilterOperator> { new FilterOperator("Equals", "Equals"), new FilterOperator("NotEquals", "Not equals") };
            if (type == typeof(string))
            {
                operators.Add(new FilterOperator("Contains", "Contains"));
                operators.Add(new FilterOperator("NotContains", "Does not contain"));
                operators.Add(new FilterOperator("StartsWith", "Starts with"));
                operators.Add(new FilterOperator("EndsWith", "Ends with"));
                operators.Add(new FilterOperator("IsEmpty", "Is empty"));
                operators.Add(new FilterOperator("IsNotEmpty", "Is not empty"));
            }
            else if (type != typeof(bool) && !type.IsEnum && type != typeof(Guid))
            {
                operators.Add(new FilterOperator("GreaterThan", "Greater than"));
                operators.Add(new FilterOperator("GreaterThanOrEqual", "Greater than or equal"));
                operators.Add(new FilterOperator("LessThan", "Less than"));
                operators.Add(new FilterOperator("LessThanOrEqual", "Less than or equal"));
            }
            return operators;
        }
    }
}
