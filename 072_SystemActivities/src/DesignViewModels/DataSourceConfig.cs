using System.Collections.Generic;
using System.Linq;

namespace System.Activities.DesignViewModels
{
    /// <summary>
    /// The concrete config object.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal record DataSourceConfig<T> : IDataSourceConfig
    {
        public Func<T, string> IdFunction { get; init; }
        public Func<T, string> LabelFunction { get; init; }
        public Func<T, string> TooltipFunction { get; init; }
        public Func<T, string> DescriptionFunction { get; init; }
        public Func<T, string> IconFunction { get; init; }
        public Func<T, string> CategoryFunction { get; init; }
        public IComparer<T> Comparer { get; init; }
        public Func<IReadOnlyList<T>, object> CombineFunction { get; init; }
        public IReadOnlyList<T> Data { get; init; }

        /// <summary>
        /// The function for converting the actual value of a design property for an item.
        /// </summary>
        public Func<object, object> ItemToPropertyValueConverter { get; init; }

        /// <summary>
        /// The function for converting the value of a design property to the actual value for an item. This is used for the cases
        /// where the actual value of an item is a <see cref="InArgument{T}"/> or <see cref="OutArgument{T}"/>.
        /// </summary>
        public Func<object, object> PropertyValueToItemConverter { get; init; }
        
        /// <summary>
        /// True if a property can that uses this data source supports multiple selections.
        /// </summary>
        public bool IsMultipleChoice => CombineFunction != null && SplitFunction != null;

        /// <summary>
        /// Function to split the input value for properties that allow multiple values into individual values.
        /// </summary>
        public Func<object, IReadOnlyList<T>> SplitFunction { get; set; }

        /// <summary>
        /// A weakly typed value to use when the property value can be cleared by the user. If null,
        /// mean no null value can be set.
        /// </summary>
        internal object NullValue { get; set; }

        /// <summary>
        /// The additional data source options.
        /// </summary>
        internal DataSourceOptions Options { get; set; }

        internal IReadOnlyList<T> ParsePropertyValue(object propertyValue)
        {
            // The item converter runs before splitting, so SplitFunction and the type tests below
            // see the item-side value, not the stored argument.
            propertyValue = PropertyValueToItemConverter != null ? PropertyValueToItemConverter(propertyValue) : propertyValue;
            // Multiple choice wins over the type tests: a single T is still passed to
            // SplitFunction. A null split result becomes an empty list, and any value that is
            // neither T nor IEnumerable<T> (including null) also yields no items.
            return propertyValue switch
            {
                _ when IsMultipleChoice => SplitFunction(propertyValue) ?? Array.Empty<T>(),
                T value => new[] { value },
                IEnumerable<T> enumerable => enumerable.ToArray(),
                _ => Array.Empty<T>(),
            };
        }

        string IDataSourceConfig.ConvertToStringValue(object propertyValue)
        {
            var values = ParsePropertyValue(propertyValue);

            // Labels are joined with ", ", so items "A" and "B" show as "A, B"; an empty selection
            // shows as an empty string. LabelFunction must be set, which the builder enforces
            // before a config can be built.
            return string.Join(", ", values.Select(LabelFunction));
        }
    }
}
