/*
 * Staged builder contracts for data sources. WithId leads to WithLabel, which yields the
 * configurable stage; optional settings are chained there before Build produces a DataSource.
 */
using System.Collections.Generic;

namespace System.Activities.DesignViewModels;

public interface IDataSourceConfig
{
    /// <summary>
    /// Converts the value to a string, representation
    /// of the value being its Id cast to string or same as toString().
    /// Can fail by throwing exceptions.
    /// </summary>
    internal string ConvertToStringValue(object propertyValue);
}

public interface IDataSourceConfigured<T>
{
    IDataSourceConfigured<T> WithCategory(Func<T, string> categoryFunction);
    IDataSourceConfigured<T> WithTooltip(Func<T, string> tooltipFunction);
    IDataSourceConfigured<T> WithDescription(Func<T, string> descriptionFunction);
    IDataSourceConfigured<T> WithIcon(Func<T, string> iconFunction);
    IDataSourceConfigured<T> WithOrderBy(IComparer<T> comparer);
    IDataSourceConfigured<T> WithOrderBy(Func<T, T, int> comparerFunc);
    /// <summary>
    /// Registers a pair of conversions between an item and a stored value of type TR, one for each
    /// direction.
    /// </summary>
    IDataSourceConfigured<T> WithSingleItemConverter<TR>(Func<T, TR> itemToValue, Func<TR, T> valueToItem);
    /// <summary>
    /// Like the single-item converter, but maps a whole selected list to and from one value.
    /// </summary>
    IDataSourceConfigured<T> WithMultipleSelection<TR>(Func<IReadOnlyList<T>, TR> selectionToValue, Func<TR, IReadOnlyList<T>> valueToSelection);
    IDataSourceConfigured<T> WithData(IReadOnlyList<T> data);
    IDataSourceConfigured<T> WithOptions(DataSourceOptions options);
    DataSource<T> Build();

    /// <summary>
    /// Gives the settings gathered so far as an IDataSourceConfig.
    /// </summary>
    IDataSourceConfig GetCurrentConfig();
}

public interface IDataSourceRequiresId<T>
{
    IDataSourceRequiresLabel<T> WithId(Func<T, string> idFunction);
}

public interface IDataSourceRequiresLabel<T>
{
    IDataSourceConfigured<T> WithLabel(Func<T, string> labelFunction);
}

/// <summary>
/// A single method returning a details string; IAsyncValidator inherits it.
/// </summary>
public interface IDebuggingInfo
{
    string GetDebuggingDetails();
}
