/*
 * Fluent step that configures one criterion of a filter widget. The constructor fetches the
 * criterion from the parent's repository. WithOperators builds the operator data source and gives
 * every operator an empty value-settings entry. One of the And... methods, or ConfigureOperator,
 * then decides what value each operator takes and hands control back to the parent widget builder.
 * WithOperators has to come first, because the And... methods only loop over operators already
 * registered.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels;

[ExcludeFromCodeCoverage]
public class GenericCriteriaBuilder<U>
{
    internal readonly GenericFilterWidgetBuilder<U> _parent;

    public GenericCriteriaBuilder(GenericFilterWidgetBuilder<U> parent, U criteriaValue)
    {
        _parent = parent;
        Criteria = parent.CriteriaRepository.GetCriteria(criteriaValue);
    }

    public GenericCriteriaBuilder(GenericFilterWidgetBuilder<U> parent)
    {
        _parent = parent;

        // Used by the parent's AddDynamicCriteria, which has no field value to look up, so the
        // repository is asked with null.
        Criteria = parent.CriteriaRepository.GetCriteria(null);
    }

    internal Criteria Criteria { get; init; }

    internal OperatorSettings Operator { get; set; } = new();

    /// <summary>
    ///     Defines the operators list.
    /// </summary>
    /// <param name="getLabel">Select operator label. Ex x => x.Title</param>
    /// <param name="getId">Select operator Id. Ex x => x.Id</param>
    /// <param name="data">Operator list</param>
    public GenericCriteriaBuilder<U> WithOperators<T>(Func<T, string> getLabel, Func<T, string> getId,
        List<T> data, Func<T, T, int> comparerFunc = null)
    {
        var builder = CreateDataSourceBuilder(getLabel, getId, data, comparerFunc);
        Operator.OperatorDataSource = builder.Build();

        foreach (var operatorItem in data)
        {
            // Each operator starts with a default ValueSettings, which the And... methods or
            // ConfigureOperator later change.
            Operator.ValueTypes.Add(operatorItem, new ValueSettings());
        }

        return this;
    }

    #region Arguments

    /// <summary>
    ///     Last step for operators without arguments
    /// </summary>
    public virtual GenericFilterWidgetBuilder<U> AndNoValue()
    {
        // Only operators registered before this call are marked; operators added afterwards keep
        // their default settings.
        foreach (var operatorItem in Operator.ValueTypes)
        {
            operatorItem.Value.NotNeeded();
        }

        return _parent;
    }

    /// <summary>
    ///     Argument of type inargument
    /// </summary>
    public virtual GenericFilterWidgetBuilder<U> AndArgument<T>()
    {
        foreach (var operatorItem in Operator.ValueTypes)
        {
            // The value is typed as an InArgument<T> expression, whereas AndLiteral uses T itself.
            operatorItem.Value.ValueType = typeof(InArgument<T>);
        }

        return _parent;
    }

    /// <summary>
    ///     Argument of type literal
    /// </summary>
    public virtual GenericFilterWidgetBuilder<U> AndLiteral<T>()
    {
        foreach (var operatorItem in Operator.ValueTypes)
        {
            operatorItem.Value.ValueType = typeof(T);
        }

        return _parent;
    }

    public CustomOperatorValueBuilder<T, GenericFilterWidgetBuilder<U>> ConfigureOperator<T>(T op)
    {
        // The value builder receives this builder's Operator settings, so per-operator changes
        // land in the same ValueTypes entries.
        return new CustomOperatorValueBuilder<T, GenericFilterWidgetBuilder<U>>(_parent, op, Operator);
    }

    #endregion

    private static IDataSourceConfigured<T> CreateDataSourceBuilder<T>(Func<T, string> getLabel, Func<T, string> getId,
        List<T> data, Func<T, T, int> comparerFunc)
    {
        var builder = DataSourceBuilder<T>.WithId(getId)
            .WithLabel(getLabel)
            .WithData(data);

        // Ordering is applied only when a comparer is given.
        if (comparerFunc != null)
        {
            builder = builder.WithOrderBy(comparerFunc);
        }

        return builder;
    }
}
