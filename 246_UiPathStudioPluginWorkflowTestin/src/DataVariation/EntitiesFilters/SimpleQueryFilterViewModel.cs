using System.Collections.Generic;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Entities.Models.Api;
using UiPath.Studio.Plugin.Workflow.Contracts.Entities;
using UiPath.UI.Shared;

namespace UiPath.Studio.Plugin.Workflow.Testing.DataVariation.EntitiesFilters;

/// <summary>
/// A row of the query builder: a field of the entity, an operator and the value compared with.
/// </summary>
public class SimpleQueryFilterViewModel : NotifyPropertyChangedImpl, ISimpleQueryFilterViewModel
{
    public delegate ISimpleQueryFilterViewModel Factory(IQueryBuilderWizardViewModel parentViewModel, EntitiesMetadataInfo entitiesMetadataInfo);

    private string _field;
    private string _operator;
    private string _value;

    public SimpleQueryFilterViewModel(
        ICommandFactory commandFactory,
        IQueryBuilderWizardViewModel parentViewModel,
        EntitiesMetadataInfo entitiesMetadataInfo)
    {
        Parent = parentViewModel;
        Fields = entitiesMetadataInfo?.FieldNames ?? new List<string>();
        RemoveCommand = commandFactory.CreateCommand(() => Parent.RemoveFilter(this));
    }

    public IQueryBuilderWizardViewModel Parent { get; }

    /// <summary>The entity's fields that the row can filter on.</summary>
    public IReadOnlyList<string> Fields { get; }

    public Command RemoveCommand { get; }

    public string Field
    {
        get => _field;
        set
        {
            if (SetIfChanged(value, ref _field))
            {
                OnPropertyChanged(nameof(IsValid));
            }
        }
    }

    public string Operator
    {
        get => _operator;
        set
        {
            if (SetIfChanged(value, ref _operator))
            {
                OnPropertyChanged(nameof(IsValid));
            }
        }
    }

    public string Value
    {
        get => _value;
        set => SetIfChanged(value, ref _value);
    }

    /// <summary>A row needs a field and an operator; an empty value is compared as empty.</summary>
    public bool IsValid => !string.IsNullOrEmpty(Field) && !string.IsNullOrEmpty(Operator);

    /// <summary>Null while the row is not valid.</summary>
    public QueryFilter Model => IsValid ? new QueryFilter { FieldName = Field, Operator = Operator, Value = Value } : null;
}
