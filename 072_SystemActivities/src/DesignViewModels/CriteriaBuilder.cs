/*
 * Fluent builder for one enum criterion of a filter widget: it fills the inherited
 * OperatorSettings with the operators allowed for that criterion and how each one takes its value,
 * then hands control back to the parent FilterWidgetBuilder. One path is WithOperators, which
 * registers every value of an operator enum, followed by one And* method that applies a single
 * value kind to all of them. The other path is AddOperator, which starts per-operator
 * configuration through CustomOperatorValueBuilder.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels
{
    [ExcludeFromCodeCoverage]
    public class CriteriaBuilder : GenericCriteriaBuilder<Enum>
    {
        private readonly FilterWidgetBuilder _filterWidgetPartent;
        public CriteriaBuilder(FilterWidgetBuilder parent, Enum criteria)
            : base(parent, criteria)
        {
            _filterWidgetPartent = parent;
        }

        /// <summary>
        /// Adds one ValueSettings per value of T. Calling it twice for the same T throws from
        /// Dictionary.Add, because the operator keys repeat.
        /// </summary>
        public CriteriaBuilder WithOperators<T>(DataSourceEnumOrder order = DataSourceEnumOrder.OrderByName, Func<T, string> getLabel = null)
            where T : struct, Enum
        {
            IsEnumOrThrow<T>();
            Operator.OperatorDataSource = EnumDataSourceBuilder<T>.Build(order, getLabel);
            foreach (var op in Enum.GetValues(typeof(T)))
            {
                Operator.ValueTypes.Add(op, new ValueSettings());
            }

            return this;
        }

        /// <summary>
        /// Applies only to operators registered before this call; the loop switches every stored
        /// ValueSettings to NoValue mode.
        /// </summary>
        public override FilterWidgetBuilder AndNoValue()
        {
            foreach (var op in Operator.ValueTypes)
            {
                op.Value.NotNeeded();
            }

            return _filterWidgetPartent;
        }

        /// <summary>
        /// Setting ValueType switches each operator to Argument mode and drops any data source it
        /// had.
        /// </summary>
        public override FilterWidgetBuilder AndArgument<T>()
        {
            foreach (var op in Operator.ValueTypes)
            {
                op.Value.ValueType = typeof(InArgument<T>);
            }

            return _filterWidgetPartent;
        }

        public override FilterWidgetBuilder AndLiteral<T>()
        {
            foreach (var op in Operator.ValueTypes)
            {
                op.Value.ValueType = typeof(T);
            }

            return _filterWidgetPartent;
        }

        /// <summary>
        /// Each AddOperator call rebuilds the operator data source from the whole enum T, so the
        /// order and labels of the last call win.
        /// </summary>
        public CustomOperatorValueBuilder<T, FilterWidgetBuilder> AddOperator<T>(
            T op)
            where T : struct, Enum
        {
            IsEnumOrThrow<T>();

            Operator.OperatorDataSource = EnumDataSourceBuilder<T>.Build(DataSourceEnumOrder.OrderByName, null);

            return new CustomOperatorValueBuilder<T, FilterWidgetBuilder>(
                _filterWidgetPartent,
                op,
                Operator);
        }

        public CustomOperatorValueBuilder<T, FilterWidgetBuilder> AddOperator<T>(
            T op,
            DataSourceEnumOrder order,
            Func<T, string> getLabel)
            where T : struct, Enum
        {
            IsEnumOrThrow<T>();

            Operator.OperatorDataSource = EnumDataSourceBuilder<T>.Build(order, getLabel);

            return new CustomOperatorValueBuilder<T, FilterWidgetBuilder>(
                _filterWidgetPartent,
                op,
                Operator);
        }

        private static void IsEnumOrThrow<T>()
            where T : struct, Enum
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException($"Expected enum type: {typeof(T)}");
            }
        }
    }
}
