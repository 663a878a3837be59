/*
 * Sets how a single operator's value is entered. Each method writes a new ValueSettings into the
 * shared OperatorSettings under that operator key and returns a CustomOperatorBuilder to continue
 * the chain. The indexer assignment replaces any earlier entry for the same operator, so the last
 * With* call for it wins; CriteriaBuilder.WithOperators instead uses Add, which throws on a
 * repeated key. The mode follows from which ValueSettings member is set: ValueType gives Argument,
 * DataSource gives DataSource, and NotNeeded gives NoValue.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels
{
    [ExcludeFromCodeCoverage]
    public class CustomOperatorValueBuilder<T, U>
    {
        private readonly OperatorSettings _settings;
        private readonly U _parent;
        private readonly T _op;

        internal CustomOperatorValueBuilder(U parent, T op, OperatorSettings settings)
        {
            _parent = parent;
            _settings = settings;
            _op = op;
        }

        public CustomOperatorBuilder<T, U> WithNoValue()
        {
            // The fresh ValueSettings discards any earlier type or data source before NotNeeded
            // sets NoValue mode.
            _settings.ValueTypes[_op] = new ValueSettings();
            _settings.ValueTypes[_op].NotNeeded();

            return new CustomOperatorBuilder<T, U>(_parent, _settings);
        }

        public CustomOperatorBuilder<T, U> WithArgument()
        {
            _settings.ValueTypes[_op] =
                new ValueSettings
                    {
                        ValueType = typeof(InArgument),
                    };

            return new CustomOperatorBuilder<T, U>(_parent, _settings);
        }

        public CustomOperatorBuilder<T, U> WithArgument<T1>()
        {
            _settings.ValueTypes[_op] =
                new ValueSettings
                    {
                        ValueType = typeof(InArgument<T1>),
                    };

            return new CustomOperatorBuilder<T, U>(_parent, _settings);
        }

        /// <summary>
        /// The value is a plain literal of T1 rather than an argument wrapper. The mode is still
        /// Argument, because the ValueType setter sets it.
        /// </summary>
        public CustomOperatorBuilder<T, U> WithLiteral<T1>()
        {
            _settings.ValueTypes[_op] =
                new ValueSettings
                    {
                        ValueType = typeof(T1),
                    };

            return new CustomOperatorBuilder<T, U>(_parent, _settings);
        }

        public CustomOperatorBuilder<T, U> WithDropDown<T1>()
            where T1 : struct, Enum
        {
            // Items come from every value of enum T1, ordered by name, with no label function
            // supplied.
            _settings.ValueTypes[_op] =
                new ValueSettings
                {
                    DataSource = EnumDataSourceBuilder<T1>.Build(DataSourceEnumOrder.OrderByName, null),
                };

            return new CustomOperatorBuilder<T, U>(_parent, _settings);
        }

        public CustomOperatorBuilder<T, U> WithDropDown<T1>(
            Func<T1, string> getLabel,
            Func<T1, string> getId,
            List<T1> data,
            Func<T1, T1, int> comparerFunc = null)
        {
            var dataSourceConfigured = CreateAndConfigureDataSource(getLabel, getId, data, comparerFunc);

            _settings.ValueTypes[_op] = new ValueSettings
            {
                DataSource = dataSourceConfigured.Build(),
            };

            return new CustomOperatorBuilder<T, U>(_parent, _settings);
        }

        public CustomOperatorBuilder<T, U> WithMultiSelectDropDown<T1>(
            Func<T1, string> getLabel,
            Func<T1, string> getId,
            List<T1> data,
            Func<T1, T1, int> comparerFunc = null)
        {
            // Both conversion functions given to WithMultipleSelection return their input
            // unchanged.
            var dataSourceConfigured = CreateAndConfigureDataSource(getLabel, getId, data, comparerFunc)
                .WithMultipleSelection(
                    items => items,
                    propertyValue => propertyValue);

            // The order inside the initializer matters. Assigning DataSource sets Mode to
            // DataSource, and the following Mode assignment overrides it with
            // MultiSelectDataSource. Swapping the two lines would leave plain DataSource mode.
            var valueSettings = new ValueSettings
            {
                DataSource = dataSourceConfigured.Build(),
                Mode = FilterMode.MultiSelectDataSource,
            };

            _settings.ValueTypes[_op] = valueSettings;

            return new CustomOperatorBuilder<T, U>(_parent, _settings);
        }

        /// <summary>
        /// Builds the shared id, label and data chain for both drop-down kinds. An ordering step is
        /// added only when a comparer is given.
        /// </summary>
        private static IDataSourceConfigured<T1> CreateAndConfigureDataSource<T1>(
            Func<T1, string> getLabel,
            Func<T1, string> getId,
            List<T1> data,
            Func<T1, T1, int> comparerFunc)
        {
            var dataSource = DataSourceBuilder<T1>
                .WithId(getId)
                .WithLabel(getLabel)
                .WithData(data);

            if (comparerFunc != null)
            {
                dataSource = dataSource.WithOrderBy(comparerFunc);
            }

            return dataSource;
        }
    }
}
