/*
 * Holds a group of simple filter rows joined by one logical operator, and turns them into a
 * QueryFilterGroup model only while every row is valid. Rows come from an injected factory and
 * receive the parent wizard as they are created. Each new row's PropertyChanged is hooked, so a
 * change in a row's IsValid is re-raised as the group's own IsValid. A parent listening to the
 * group can then refresh its commands.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.UI.Shared;
using UiPath.Studio.Entities.Models.Api;
using UiPath.Studio.Plugin.Workflow.Contracts.Entities;
using UiPath.Studio.Plugin.Workflow.Testing.DataVariation.EntitiesFilters.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Testing.DataVariation.EntitiesFilters;

public class GroupQueryViewModel : NotifyPropertyChangedImpl, IGroupQueryViewModel
{
    /// <summary>
    /// Takes only the parent wizard and the entity metadata. The command and row factories the
    /// constructor also needs are not part of this signature.
    /// </summary>
    public delegate IGroupQueryViewModel Factory(IQueryBuilderWizardViewModel parentViewModel, EntitiesMetadataInfo entitiesMetadataInfo);

    private readonly EntitiesMetadataInfo _entitiesMetadataInfo;
    private readonly SimpleQueryFilterViewModel.Factory _simpleQueryFilterViewModelFactory;

    private QueryFilterLogicalOperator _logicalOperator;
    public IList<ISimpleQueryFilterViewModel> SimpleQueryFilters { get; set; } = new ObservableCollection<ISimpleQueryFilterViewModel>();

    public GroupQueryViewModel(
        ICommandFactory commandFactory,
        SimpleQueryFilterViewModel.Factory simpleQueryFilterViewModelFactory,
        IQueryBuilderWizardViewModel parentViewModel,
        EntitiesMetadataInfo entitiesMetadataInfo)
    {
        _entitiesMetadataInfo = entitiesMetadataInfo;
        _simpleQueryFilterViewModelFactory = simpleQueryFilterViewModelFactory;

        // Pairs each operator with a localized label for the operator selector.
        LogicalOperators = new Dictionary<QueryFilterLogicalOperator, string>
        {
            { QueryFilterLogicalOperator.And, LocalizationResources.strings.EntityQueryBuilder_AllFilter },
            { QueryFilterLogicalOperator.Or, LocalizationResources.strings.EntityQueryBuilder_AnyFilter }
        };
        // A new group starts with And.
        _logicalOperator = QueryFilterLogicalOperator.And;
        AddRowCommand = commandFactory.CreateCommand(AddRow);
        Parent = parentViewModel;
    }

    public IQueryBuilderWizardViewModel Parent { get; set; }

    public Command AddRowCommand { get; }

    public QueryFilterLogicalOperator LogicalOperator
    {
        get => _logicalOperator;
        set => SetIfChanged(value, ref _logicalOperator);
    }

    public Dictionary<QueryFilterLogicalOperator, string> LogicalOperators { get; }

    public void AddRow()
        => SimpleQueryFilters.Add(GetNewFilter());

    /// <summary>
    /// A group holds only simple rows. Anything else, or a row not in this group, returns false,
    /// which lets the wizard's RemoveFilter keep searching other entries.
    /// </summary>
    public bool RemoveFilter(IQueryFilterViewModel queryFilterViewModel)
    {
        if (queryFilterViewModel is ISimpleQueryFilterViewModel filter && SimpleQueryFilters.Remove(filter))
        {
            return true;
        }

        return false;
    }

    public QueryFilterGroup Model
    {
        get
        {
            // Returns null rather than a partial group when any row is invalid. An empty group
            // counts as valid and yields a group with no filters.
            if (!IsValid)
            {
                return null;
            }

            // FilterGroups stays empty because a group holds only simple rows and no nested
            // groups.
            var model = new QueryFilterGroup
            {
                LogicalOperator = LogicalOperator.FromUILogicalOperator(),
                QueryFilters = new List<QueryFilter>(),
                FilterGroups = new List<QueryFilterGroup>()
            };

            foreach (var queryFilter in SimpleQueryFilters)
            {
                model.QueryFilters.Add(queryFilter.Model);
            }
            return model;
        }
    }

    /// <summary>
    /// All returns true on an empty list, so a group with no rows is valid.
    /// </summary>
    public bool IsValid => SimpleQueryFilters.All(x => x.IsValid);

    private ISimpleQueryFilterViewModel GetNewFilter()
    {
        var filter = _simpleQueryFilterViewModelFactory(Parent, _entitiesMetadataInfo);
        // The row is hooked before it is added, so its validity changes reach this group from the
        // start.
        filter.PropertyChanged += SimpleFilter_PropertyChanged;
        return filter;
    }

    /// <summary>
    /// Only IsValid is forwarded; other row property changes are ignored.
    /// </summary>
    private void SimpleFilter_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IsValid))
        {
            OnPropertyChanged(nameof(IsValid));
        }
    }
}
