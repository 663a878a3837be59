/*
 * Builds data sources listing the members of an enum, given either as a type parameter or as a
 * runtime Type. Configure sets an id and a label per member and an order by name or by numeric
 * value. For enums marked with FlagsAttribute it adds multiple selection, which ORs chosen members
 * into one value and splits a value back into its set members. The generic Build fills in every
 * enum value when the built source has no data. The Type-based Configure returns a wrapper that
 * keeps all enum values and hands them to the inner builder only at Build.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ReflectionMagic;

namespace System.Activities.DesignViewModels
{
    public static class EnumDataSourceBuilder<T> where T : struct, Enum
    {
        /// <summary>
        /// Builds from Configure; if the built source has no items, its data becomes every defined
        /// value of T.
        /// </summary>
        public static DataSource<T> Build(DataSourceEnumOrder order = DataSourceEnumOrder.OrderByName, Func<T, string>? getLabel = null)
        {
            var builder = Configure(order, getLabel).Build();
            if (builder.Data is { Count: 0 })
            {
                builder.Data = Enum.GetValues<T>();
            }
            return builder;
        }

        public static IDataSourceConfigured<T> Configure(DataSourceEnumOrder order = DataSourceEnumOrder.OrderByName, Func<T, string>? getLabel = null)
        {
            if (!typeof(T).IsEnum) { throw new ArgumentException($"Expected enum type: {typeof(T)}"); }

            // Ids are the member's numeric value as text, so a member equal to 4 gets id "4";
            // Convert.ToInt64 throws OverflowException for ulong values above long.MaxValue.
            // Labels come from getLabel when given, else from the member name.
            var builder = DataSourceBuilder<T>.WithId(x => Convert.ToInt64(x).ToString())
                                              .WithLabel(x => getLabel != null ? getLabel(x) : Enum.GetName(typeof(T), x));

            switch (order)
            {
                case DataSourceEnumOrder.OrderByName:
                    // Ordinal comparison sorts by character code, so uppercase names come before
                    // lowercase ones.
                    builder = builder.WithOrderBy(CompareByName);
                    break;
                case DataSourceEnumOrder.OrderById:
                    builder = builder.WithOrderBy(CompareById);
                    break;
                // An order other than the two supported ones throws ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException(nameof(order), order, null);
            }

            if (typeof(T).GetCustomAttribute<FlagsAttribute>() != null)
            {
                // Flags enums get multiple selection: a list of members maps to one combined
                // value, and a value maps back to its members.
                builder = builder.WithMultipleSelection<T>(CombineEnums, SplitFlags);
            }

            return builder;
            
            static int CompareById(T x, T y)
            {
                return Convert.ToInt64(x).CompareTo(Convert.ToInt64(y));
            }

            static int CompareByName(T x, T y)
            {
                return string.Compare(Enum.GetName(typeof(T), x), Enum.GetName(typeof(T), y), StringComparison.Ordinal);
            }
            
            [return: System.Diagnostics.CodeAnalysis.MaybeNull]
            static T CombineEnums(IReadOnlyList<T>? items)
            {
                // A null or empty selection maps to default(T), the zero value.
                if (items is null or { Count: 0 }) { return default; }
                // ORs the members as 64-bit integers: with A=1 and C=4, selecting [A, C] gives 5.
                var result = items.Aggregate(0L, static (acc, item) => acc | Convert.ToInt64(item));
                return (T)Enum.ToObject(typeof(T), result);
            }
        }


        /// <summary>
        /// Returns every non-zero member whose bits are all set in the value: with A=1, B=2, C=4,
        /// the value 5 gives [A, C], and a combined member such as AB=3 is listed too when both its
        /// bits are set. Zero maps to a one-item list holding the zero value itself.
        /// </summary>
        private static IReadOnlyList<T> SplitFlags(T propertyValue)
        {
            T[] GetIndividualBits(T flag)
            {
                // Zero members are filtered out because HasFlag with a zero argument is true for
                // any value.
                return Enum.GetValues(typeof(T))
                           .Cast<T>()
                           .Where(enumValue => !IsZero(enumValue) && flag.HasFlag(enumValue))
                           .Aggregate(new List<T>(), AccumulateFlag)
                           .ToArray();
            }

            // The result keeps the order of Enum.GetValues, which sorts by unsigned magnitude.
            List<T> AccumulateFlag(List<T> acc, T value) { acc.Add(value); return acc; }
            return IsZero(propertyValue) ? new[] { propertyValue } : GetIndividualBits(propertyValue);
        }

        /// <summary>
        /// Compares the numeric value with zero through IConvertible, which every enum implements.
        /// </summary>
        static internal bool IsZero(T val)
        {
            return ((IConvertible)val).ToInt64(null) == 0;
        }
    }

    public static class EnumDataSourceBuilder
    {
        /// <summary>
        /// Same configuration for an enum known only at runtime, with its members boxed as object.
        /// </summary>
        public static IDataSourceConfigured<object> Configure(Type enumType, DataSourceEnumOrder order = DataSourceEnumOrder.OrderByName, Func<object, string>? getLabel = null, bool isArgument = false)
        {
            if (enumType is null) { throw new ArgumentNullException(nameof(enumType)); } if (!enumType.IsEnum) { throw new ArgumentException($"Expected enum type: {enumType}"); }

            // With isArgument the id is qualified by the enum's full type name, so a member Red of
            // a type N.Color gets "N.Color.Red"; otherwise it is the member's ToString, which is
            // its name for a defined value.
            var builder = DataSourceBuilder<object>.WithId(x => isArgument ? enumType.FullName + "." + x.ToString() : x.ToString())
                                                   .WithLabel(x => getLabel != null ? getLabel(x) : Enum.GetName(enumType, x));

            switch (order)
            {
                case DataSourceEnumOrder.OrderByName:
                    builder = builder.WithOrderBy((x, y) => string.Compare(Enum.GetName(enumType, x), Enum.GetName(enumType, y), StringComparison.Ordinal));
                    break;
                case DataSourceEnumOrder.OrderById:
                    builder = builder.WithOrderBy(CompareById);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(order), order, null);
            }

            if (enumType.GetCustomAttribute<FlagsAttribute>() != null)
            {
                // Unlike the generic version, an empty selection maps to null. After this, the
                // enum's zero value is set as the null value when the builder implements the
                // internal interface.
                builder = builder.WithMultipleSelection<object>(items =>
                {
                    if (items is null or { Count: 0 }) { return null; }
                    var result = items.Aggregate(0L, static (acc, item) => acc | Convert.ToInt64(item));
                    return Enum.ToObject(enumType, result);
                }, value => SplitFlags(enumType, value));

                (builder as IInternalDataSourceConfigured<object>)?.SetNullValue(Activator.CreateInstance(enumType));
            }

            // All defined values are captured here but held by the wrapper until Build, so a later
            // WithData can replace them.
            var data = Enum.GetValues(enumType).Cast<object>().ToArray<object>();
            return new DataSourceConfiguredWrapper(builder, data);

            static int CompareById(object x, object y)
            {
                return Convert.ToInt64(x).CompareTo(Convert.ToInt64(y));
            }
        }

        /// <summary>
        /// Same split as the generic SplitFlags, but calls HasFlag through a dynamic wrapper
        /// because the boxed values have no static enum type.
        /// </summary>
        private static IReadOnlyList<object> SplitFlags(Type enumType, object propertyValue)
        {
            object[] GetIndividualBits(object flag)
            {
                var dynamicFlag = flag.AsDynamic();

                return Enum.GetValues(enumType)
                           .Cast<object>()
                           .Where(enumValue => IsZero(enumValue) == false && dynamicFlag.HasFlag(enumValue))
                           .Aggregate(new List<object>(), AccumulateFlag)
                           .ToArray();
            }

            List<object> AccumulateFlag(List<object> acc, object value) { acc.Add(value); return acc; }
            return IsZero(propertyValue) ? new[] { propertyValue } : GetIndividualBits(propertyValue);
        }

        static internal bool IsZero(object val)
        {
            // A value that is not IConvertible counts as non-zero.
            return val is IConvertible convertible && convertible.ToInt64(null) == 0;
        }

        /// <summary>
        /// Wraps the configured builder so each fluent call returns the wrapper, keeping the stored
        /// data in effect until Build.
        /// </summary>
        private sealed class DataSourceConfiguredWrapper : IDataSourceConfigured<object>
        {
            private readonly IDataSourceConfigured<object> _builder;
            /// <summary>
            /// Data held back from the inner builder; WithData replaces it, even with null.
            /// </summary>
            private IReadOnlyList<object>? _data;

            public DataSourceConfiguredWrapper(IDataSourceConfigured<object> builder, IReadOnlyList<object> data)
            {
                _builder = builder;
                _data = data;
            }

            public IDataSourceConfigured<object> WithCategory(Func<object, string?>? categoryFunction)
            {
                _builder.WithCategory(categoryFunction);
                return this;
            }

            public IDataSourceConfigured<object> WithTooltip(Func<object, string?>? tooltipFunction)
            {
                _builder.WithTooltip(tooltipFunction);
                return this;
            }

            public IDataSourceConfigured<object> WithDescription(Func<object, string?>? descriptionFunction)
            {
                _builder.WithDescription(descriptionFunction);
                return this;
            }

            public IDataSourceConfigured<object> WithIcon(Func<object, string?>? iconFunction)
            {
                _builder.WithIcon(iconFunction);
                return this;
            }

            public IDataSourceConfigured<object> WithOrderBy(IComparer<object>? comparer)
            {
                _builder.WithOrderBy(comparer);
                return this;
            }

            public IDataSourceConfigured<object> WithOrderBy(Func<object, object, int>? comparerFunc)
            {
                _builder.WithOrderBy(comparerFunc);
                return this;
            }

            public IDataSourceConfigured<object> WithSingleItemConverter<TR>(Func<object, TR> itemToValue, Func<TR?, object?> valueToItem)
            {
                _builder.WithSingleItemConverter<TR>(itemToValue, valueToItem);
                return this;
            }

            public IDataSourceConfigured<object> WithMultipleSelection<TR>(Func<IReadOnlyList<object?>?, TR> selectionToValue, Func<TR?, IReadOnlyList<object?>?> valueToSelection)
            {
                _builder.WithMultipleSelection<TR>(selectionToValue, valueToSelection);
                return this;
            }

            public IDataSourceConfigured<object> WithData(IReadOnlyList<object>? data) { _data = data; return this; }
            /// <summary>
            /// Pushes the stored data into the inner builder just before building, so the last
            /// WithData overrides the enum values captured in Configure.
            /// </summary>
            public DataSource<object> Build() { _builder.WithData(_data); return _builder.Build(); }
            public IDataSourceConfig GetCurrentConfig() { return _builder.GetCurrentConfig(); }
            /// <summary>
            /// Forwards the options to the inner builder and returns itself, so calls chained
            /// after this keep the stored data.
            /// </summary>
            public IDataSourceConfigured<object> WithOptions(DataSourceOptions options) { _builder.WithOptions(options); return this; }
        }
    }
}
