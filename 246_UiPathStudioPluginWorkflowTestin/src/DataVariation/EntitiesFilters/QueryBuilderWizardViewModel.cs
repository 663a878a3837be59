/*
 * Backs a dialog where the user builds an entity query from top-level filter rows and groups of
 * rows, plus skip and take limits and a filter name. Rows and groups come from injected factories.
 * The rows, groups and limits it creates or receives are hooked so that an IsValid change
 * re-queries the OK command. OK is enabled only when the name is set, both limits are valid and
 * every row is valid, whether at top level or inside a group. Clone builds a separate wizard
 * holding fresh view models with the same values.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Plugin.Workflow.Contracts.Entities;
using UiPath.Studio.Plugin.Workflow.Testing.DataVariation.EntitiesFilters;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Plugin.Workflow.Testing.DataVariation.EntitiesFilters;

public class QueryBuilderWizardViewModel : DialogViewModelBase, IQueryBuilderWizardViewModel
{
    /// <summary>
    /// Takes the entity metadata and an optional filter string. The command and child factories are
    /// not part of this signature.
    /// </summary>
    public delegate IQueryBuilderWizardViewModel Factory(EntitiesMetadataInfo entitiesMetadataInfo, string filters = null);

    private readonly SimpleQueryFilterViewModel.Factory _simpleQueryFilterViewModelFactory;
    private readonly GroupQueryViewModel.Factory _groupQueryViewModelFactory;
    private readonly EntitiesMetadataInfo _entitiesMetadataInfo;

    private string _filterName;

    public IList<IQueryFilterViewModel> QueryFilters { get; set; } = new ObservableCollection<IQueryFilterViewModel>();

    public QueryBuilderWizardViewModel(
        ICommandFactory commandFactory,
        SimpleQueryFilterViewModel.Factory simpleQueryFilterViewModelFactory,
        GroupQueryViewModel.Factory groupQueryViewModelFactory,
        EntitiesMetadataInfo entitiesMetadataInfo)
        : base(commandFactory)
    {
        _simpleQueryFilterViewModelFactory = simpleQueryFilterViewModelFactory;
        _groupQueryViewModelFactory = groupQueryViewModelFactory;
        _entitiesMetadataInfo = entitiesMetadataInfo;

        AddRowCommand = commandFactory.CreateCommand(AddRow);
        AddGroupCommand = commandFactory.CreateCommand(AddGroup);
        // Skip starts at "0" and may not be empty. Take starts empty, which its validation
        // accepts.
        SkipLimitFilter = new LimitFilterViewModel(LimitFilterOperator.Skip, "0", true);
        TakeLimitFilter = new LimitFilterViewModel(LimitFilterOperator.Take);

        // Both limits feed OK, so a change in either one's IsValid re-queries CanExecute.
        SkipLimitFilter.PropertyChanged += LimitFilterViewModel_PropertyChanged;
        TakeLimitFilter.PropertyChanged += LimitFilterViewModel_PropertyChanged;
    }

    public QueryFilterLogicalOperator LogicalOperator { get; set; }

    public ILimitFilterViewModel SkipLimitFilter { get; set; }

    public ILimitFilterViewModel TakeLimitFilter { get; set; }

    public string FilterName
    {
        get => _filterName;
        set
        {
            SetIfChanged(value, ref _filterName);
            // Raised explicitly because an empty name disables OK, and setting the name alone
            // would not re-query the command.
            OkCommand.RaiseCanExecuteChanged();
        }
    }

    public Command AddRowCommand { get; }

    public Command AddGroupCommand { get; }

    /// <summary>
    /// Adds the limit and name checks to the base dialog's validity. Child rows are checked
    /// separately in AreChildrenValid.
    /// </summary>
    public override bool IsValid => base.IsValid && SkipLimitFilter.IsValid && TakeLimitFilter.IsValid && !FilterName.IsNullOrEmpty();

    /// <summary>
    /// Checks top-level rows first, then the rows inside each group directly, not through the
    /// group's own IsValid. With no filters at all it returns true.
    /// </summary>
    public bool AreChildrenValid
    {
        get
        {
            var isValidSimpleFilters = QueryFilters.OfType<ISimpleQueryFilterViewModel>().All(x => x.IsValid);
            if (isValidSimpleFilters)
            {
                return QueryFilters.OfType<IGroupQueryViewModel>().All(x => x.SimpleQueryFilters.All(a => a.IsValid));
            }

            return false;
        }
    }

    /// <summary>
    /// Walks top-level entries in order. A top-level row matches by reference; otherwise each group
    /// is asked to remove the target. A group left with no rows is dropped too, so removing the
    /// only row of a one-row group also removes the group. Returning right after the list changes
    /// ends the foreach before it would enumerate a modified collection.
    /// </summary>
    public bool RemoveFilter(IQueryFilterViewModel targetFilter)
    {
        foreach (var queryFilter in QueryFilters)
        {
            if (queryFilter is ISimpleQueryFilterViewModel && queryFilter == targetFilter)
            {
                QueryFilters.Remove(queryFilter);
                OkCommand.RaiseCanExecuteChanged();
                return true;
            }
            if (queryFilter is IGroupQueryViewModel queryGroup && queryGroup.RemoveFilter(targetFilter))
            {
                if (queryGroup.SimpleQueryFilters.Count == 0)
                {
                    QueryFilters.Remove(queryFilter);
                }
                OkCommand.RaiseCanExecuteChanged();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Subscribes before adding, so validity changes re-enable OK. For a group, the group itself
    /// and its current children are hooked.
    /// </summary>
    public void AddFilter(IQueryFilterViewModel targetFilter)
    {
        if (targetFilter is ISimpleQueryFilterViewModel)
        {
            targetFilter.PropertyChanged += InnerFilter_PropertyChanged;
        }
        if (targetFilter is IGroupQueryViewModel queryGroup)
        {
            queryGroup.PropertyChanged += InnerFilter_PropertyChanged;
            // Rows the group adds later through its AddRow are hooked by the group, which
            // re-raises their IsValid as its own.
            queryGroup.SimpleQueryFilters.ForEach(x => x.PropertyChanged += InnerFilter_PropertyChanged);
        }

        QueryFilters.Add(targetFilter);
    }

    public IQueryBuilderWizardViewModel Clone()
    {
        // The new wizard gets the same factories and metadata, with the operator, limits and name
        // copied into fresh view models. A take of "0" becomes empty: "0" gives null, while "5"
        // stays "5".
        var copy = new QueryBuilderWizardViewModel(
            _commandFactory,
            _simpleQueryFilterViewModelFactory,
            _groupQueryViewModelFactory,
            _entitiesMetadataInfo)
        {
            LogicalOperator = LogicalOperator,
            TakeLimitFilter = new LimitFilterViewModel(LimitFilterOperator.Take, TakeLimitFilter.Value != "0" ? TakeLimitFilter.Value : null),
            SkipLimitFilter = new LimitFilterViewModel(LimitFilterOperator.Skip, SkipLimitFilter.Value, true),
            FilterName = FilterName
        };
        // The initializer replaced the limits the constructor created and hooked, so the new
        // limits must be hooked here.
        copy.SkipLimitFilter.PropertyChanged += copy.LimitFilterViewModel_PropertyChanged;
        copy.TakeLimitFilter.PropertyChanged += copy.LimitFilterViewModel_PropertyChanged;
        // QueryFilters has a public setter, so a null list is treated as empty.
        foreach (IQueryFilterViewModel queryFilter in QueryFilters ?? Enumerable.Empty<IQueryFilterViewModel>())
        {
            // Only the two concrete view model types are copied, and any other filter
            // implementation is skipped. Rows are rebuilt with the copy as their parent, carrying
            // over value, field and operator.
            switch (queryFilter)
            {
                case SimpleQueryFilterViewModel simpleFilter:
                    copy.AddFilter(new SimpleQueryFilterViewModel(_commandFactory, copy, _entitiesMetadataInfo)
                    {
                        Value = simpleFilter.Value,
                        Field = simpleFilter.Field,
                        Operator = simpleFilter.Operator
                    });
                    break;
                case GroupQueryViewModel nestedGroup:
                    // The group's rows are rebuilt the same way, and AddFilter then hooks the
                    // group and these rows to the copy's OK command.
                    copy.AddFilter(new GroupQueryViewModel(_commandFactory, _simpleQueryFilterViewModelFactory, copy, _entitiesMetadataInfo)
                    {
                        SimpleQueryFilters = new ObservableCollection<ISimpleQueryFilterViewModel>(nestedGroup.SimpleQueryFilters
                            .OfType<SimpleQueryFilterViewModel>()
                            .Select(filter => new SimpleQueryFilterViewModel(_commandFactory, copy, _entitiesMetadataInfo)
                            {
                                Value = filter.Value,
                                Field = filter.Field,
                                Operator = filter.Operator
                            })
                            .Cast<ISimpleQueryFilterViewModel>()
                            .ToList())
                    });
                    break;
            }
        }

        return copy;
    }

    /// <summary>
    /// OK needs the base condition, a valid name and limits, and every child row valid.
    /// </summary>
    protected override bool OkCommand_CanExecute(object parameter) => base.OkCommand_CanExecute(parameter) && IsValid && AreChildrenValid;

    private void AddRow()
        => QueryFilters.Add(GetNewFilter());

    /// <summary>
    /// A new group always starts with one row. The group is hooked before that row is added, and
    /// the row is also hooked to the wizard directly through GetNewFilter.
    /// </summary>
    private void AddGroup()
    {
        var group = _groupQueryViewModelFactory(this, _entitiesMetadataInfo);
        group.PropertyChanged += InnerFilter_PropertyChanged;
        group.SimpleQueryFilters.Add(GetNewFilter());
        QueryFilters.Add(group);
    }

    private ISimpleQueryFilterViewModel GetNewFilter()
    {
        var filter = _simpleQueryFilterViewModelFactory(this, _entitiesMetadataInfo);
        filter.PropertyChanged += InnerFilter_PropertyChanged;
        return filter;
    }

    /// <summary>
    /// Only IsValid from a filter view model re-queries OK; other edits are ignored. The limit
    /// handler below applies the same test to limits.
    /// </summary>
    private void InnerFilter_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (sender is IQueryFilterViewModel && e.PropertyName == nameof(IsValid))
        {
            OkCommand.RaiseCanExecuteChanged();
        }
    }

    private void LimitFilterViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (sender is ILimitFilterViewModel && e.PropertyName == nameof(IsValid))
        {
            OkCommand.RaiseCanExecuteChanged();
        }
    }
}
