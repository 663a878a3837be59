using System.Collections.Generic;
using System.ComponentModel;
using UiPath.Studio.Entities.Models.Api;
using UiPath.Studio.Plugin.Workflow.Contracts.Entities;

namespace UiPath.Studio.Plugin.Workflow.Testing.DataVariation.EntitiesFilters;

/// <summary>
/// The limits of an entity query: how many records are skipped, and how many are taken.
/// </summary>
public enum LimitFilterOperator
{
    Skip,
    Take
}

/// <summary>
/// A row of the query builder: one filter, or a group of them.
/// </summary>
public interface IQueryFilterViewModel : INotifyPropertyChanged
{
    bool IsValid { get; }
}

public interface ISimpleQueryFilterViewModel : IQueryFilterViewModel
{
    QueryFilter Model { get; }
}

public interface IGroupQueryViewModel : IQueryFilterViewModel
{
    IList<ISimpleQueryFilterViewModel> SimpleQueryFilters { get; set; }

    QueryFilterLogicalOperator LogicalOperator { get; set; }

    QueryFilterGroup Model { get; }

    bool RemoveFilter(IQueryFilterViewModel queryFilterViewModel);
}

public interface ILimitFilterViewModel : INotifyPropertyChanged
{
    LimitFilterOperator LimitOperator { get; set; }

    string Value { get; set; }

    bool IsValid { get; }
}

/// <summary>
/// The query builder: its rows, limits and the name the filter is saved under.
/// </summary>
public interface IQueryBuilderWizardViewModel : INotifyPropertyChanged
{
    IList<IQueryFilterViewModel> QueryFilters { get; set; }

    QueryFilterLogicalOperator LogicalOperator { get; set; }

    ILimitFilterViewModel SkipLimitFilter { get; set; }

    ILimitFilterViewModel TakeLimitFilter { get; set; }

    string FilterName { get; set; }

    bool IsValid { get; }

    bool RemoveFilter(IQueryFilterViewModel targetFilter);

    void AddFilter(IQueryFilterViewModel targetFilter);

    IQueryBuilderWizardViewModel Clone();
}
