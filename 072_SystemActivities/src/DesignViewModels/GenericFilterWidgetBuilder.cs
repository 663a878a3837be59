/*
 * Fluent builder that assembles a filter widget. It collects criteria (each configured through a
 * GenericCriteriaBuilder), a logical-operator data source, preset conditions and nested groups.
 * Build wraps them in a WidgetWithPersistence around a DesignFilterBase model.
 * SetCriteriaDataSourceBuilder must be called before AddCriteria or AddDynamicCriteria. Fields
 * passed to AddCriteria are gathered and turned into the criteria data source only at Build time,
 * unless a source was set directly. Groups are clones that share the parent's criteria list, data
 * items and repository, and CreateModel recurses into them.
 */
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace System.Activities.DesignViewModels;

[ExcludeFromCodeCoverage]
public class GenericFilterWidgetBuilder<T>
{
    #region Fields

    
    public const string Model = nameof(Model);

    /// <summary>
    /// Preset conditions with their order index; CreateModel copies them into every model it
    /// produces.
    /// </summary>
    protected readonly List<(object criteria, object op, object value, int orderIndex)> _conditions = new();

    /// <summary>
    /// Shared by reference with every group cloned from this builder, so criteria added through a
    /// group also reach the parent's settings, and the reverse.
    /// </summary>
    private readonly List<GenericCriteriaBuilder<T>> _criteriaBuilderList = new();

    protected readonly List<GenericFilterWidgetBuilder<T>> _groups = new();

    protected IDataSource _logicalOperator;
    protected object _logicalOperatorDefaultValue;
    protected IDataSource _criteriaDataSource;
    protected Func<DesignFilterBase, object> _converter;
    public int OrderIndex { get; set; } = 0;
    protected string _title;
    protected string _description;
    protected bool _allowGroups;

    private IDataSourceConfigured<T> _criteriaDataSourceBuilder;
    private readonly List<T> _criteriaDataItems = new();
    /// <summary>
    /// Null until the first AddCriteria or AddDynamicCriteria call fixes the mode; Build treats
    /// null as not dynamic.
    /// </summary>
    private bool? _isDynamic;

    /// <summary>
    /// Cloned groups receive the parent's repository, so all criteria lookups go to one shared
    /// instance.
    /// </summary>
    internal CriteriaRepository CriteriaRepository { get; } = new();

    #endregion

    #region Ctor

    public GenericFilterWidgetBuilder()
    {
    }

    internal GenericFilterWidgetBuilder(IDataSource logicalOperator,
        IDataSource criteriaDataSource,
        List<GenericCriteriaBuilder<T>> criteriaBuilderList,
        object logicalOperatorDefaultValue,
        Func<DesignFilterBase, object> converter,
        List<T> criteriaDataItems,
        IDataSourceConfigured<T> criteriaDataSourceBuilder,
        CriteriaRepository criteriaRepository)
    {
        _logicalOperator = logicalOperator;
        _criteriaDataSource = criteriaDataSource;
        _criteriaBuilderList = criteriaBuilderList;
        _logicalOperatorDefaultValue = logicalOperatorDefaultValue;
        _converter = converter;
        _criteriaDataItems = criteriaDataItems;
        _criteriaDataSourceBuilder = criteriaDataSourceBuilder;
        CriteriaRepository = criteriaRepository;
    }

    #endregion

    #region PublicProps

    internal IDataSource CriteriaDataSource
    {
        get => _criteriaDataSource;
        set => _criteriaDataSource = value;
    }

    #endregion

    public virtual IWidget Build()
    {
        // The source is built lazily only when none was set directly. Groups cloned earlier copied
        // a null source at that time, so they are given the new instance here.
        if (_criteriaDataSource is null && _criteriaDataSourceBuilder is not null)
        {
            // The data list includes fields added through groups, since the list is shared with
            // them.
            _criteriaDataSource = _criteriaDataSourceBuilder.WithData(_criteriaDataItems).Build();

            foreach (var group in _groups)
            {
                group.CriteriaDataSource = _criteriaDataSource;
            }
        }

        return new WidgetWithPersistence(CreateModel())
        {
            AllowGroups = _allowGroups,
            CustomDescription = _description,
            CustomTitle = _title,
            IsDynamic = _isDynamic.GetValueOrDefault(),
            WidgetType = typeof(T),
        };
    }

    public GenericFilterWidgetBuilder<T> AllowGroups(bool allowGroups = true)
    {
        _allowGroups = allowGroups;
        return this;
    }

    /// <summary>
    /// Copies references, not contents: the criteria builder list and data items are the same
    /// objects as here. Conditions, groups, title, description, AllowGroups and the dynamic flag
    /// start empty or unset in the clone.
    /// </summary>
    private GenericFilterWidgetBuilder<T> Clone()
    {
        return new GenericFilterWidgetBuilder<T>(_logicalOperator, _criteriaDataSource,
            _criteriaBuilderList, _logicalOperatorDefaultValue, _converter, _criteriaDataItems,
            _criteriaDataSourceBuilder, CriteriaRepository);
    }

    internal virtual DesignFilterBase CreateModel()
    {
        var settings = new FilterSettings(CriteriaRepository, _criteriaDataSource);

        foreach (var builder in _criteriaBuilderList)
        {
            settings.AddSettings(builder);
        }


        // The settings object passed here is also captured by the model's Adder and attached to
        // each preset condition.
        var model = CreateDesignFilterBase(settings);

        foreach (var group in _groups)
        {
            // Each nested group contributes its own model, built recursively with its own
            // conditions and groups.
            model.Groups!.Add(group.CreateModel());
        }

        return model;
    }


    public GenericFilterWidgetBuilder<T> AddGroup(int index = 0)
    {
        // The group builder is returned rather than this one, so the calls that follow configure
        // the group.
        var result = Clone();
        result.OrderIndex = index;

        _groups.Add(result);
        return result;
    }

    public GenericCriteriaBuilder<T> AddCriteria(T field)
    {
        if (_criteriaDataSourceBuilder is null)
        {
            throw new ArgumentException($"Before calling add criteria call {nameof(SetCriteriaDataSourceBuilder)}");
        }

        // Throws on a mix of modes: AddCriteria followed by AddCriteria is accepted, but
        // AddDynamicCriteria followed by anything fails.
        SetAndVerifyIsDynamic(false);
        
        _criteriaDataItems.Add(field);
        var builder = new GenericCriteriaBuilder<T>(this, field);
        _criteriaBuilderList.Add(builder);
        return builder;
    }
    
    public GenericCriteriaBuilder<T> AddDynamicCriteria()
    {
        if (_criteriaDataSourceBuilder is null)
        {
            throw new ArgumentException($"Before calling add criteria call {nameof(SetCriteriaDataSourceBuilder)}");
        }

        SetAndVerifyIsDynamic(true);
        
        var builder = new GenericCriteriaBuilder<T>(this);
        _criteriaBuilderList.Add(builder);
        return builder;
    }

    public GenericFilterWidgetBuilder<T> SetCriteriaDataSource(IDataSource dataSource)
    {
        _criteriaDataSource = dataSource;
        return this;
    }

    /// <summary>
    /// Only id, label and optional ordering are set here; Build supplies the data from the fields
    /// passed to AddCriteria.
    /// </summary>
    public GenericFilterWidgetBuilder<T> SetCriteriaDataSourceBuilder(Func<T, string> getLabel, Func<T, string> getId,
        Func<T, T, int> comparerFunc = null)
    {
        var builder = DataSourceBuilder<T>.WithId(getId)
            .WithLabel(getLabel);

        if (comparerFunc is not null)
        {
            builder = builder.WithOrderBy(comparerFunc);
        }

        _criteriaDataSourceBuilder = builder;
        return this;
    }

    /// <summary>
    /// Builds the source immediately from the given list, which makes Build skip the lazy builder
    /// path.
    /// </summary>
    public GenericFilterWidgetBuilder<T> SetCriteriaDataSource(Func<T, string> getLabel,
        Func<T, string> getId,
        List<T> data, Func<T, T, int> comparerFunc = null)
    {
        var builder = DataSourceBuilder<T>.WithId(getId)
            .WithLabel(getLabel)
            .WithData(data);

        if (comparerFunc != null)
        {
            builder = builder.WithOrderBy(comparerFunc);
        }

        _criteriaDataSource = builder.Build();
        return this;
    }

    public GenericFilterWidgetBuilder<T> AddLogicalOperator<U>(U defaultValue, Func<U, string> getLabel,
        Func<U, string> getId,
        List<U> data, Func<U, U, int> comparerFunc = null)
    {
        var builder = DataSourceBuilder<U>.WithId(getId)
            .WithLabel(getLabel)
            .WithData(data);

        if (comparerFunc != null)
        {
            builder = builder.WithOrderBy(comparerFunc);
        }

        _logicalOperator = builder.Build();
        // Becomes the initial LogicalOperator of the model created by CreateDesignFilterBase.
        _logicalOperatorDefaultValue = defaultValue;
        return this;
    }


    public GenericFilterWidgetBuilder<T> AddCondition(object criteria, object op, object value)
    {
        // Conditions added this way get order index 0.
        _conditions.Add((criteria, op, value, 0));
        return this;
    }

    public GenericFilterWidgetBuilder<T> AddCondition(object criteria, object op, object value, int orderIndex)
    {
        _conditions.Add((criteria, op, value, orderIndex));
        return this;
    }

    public GenericFilterWidgetBuilder<T> AddConverter(Func<DesignFilterBase, object> func)
    {
        _converter = func;
        return this;
    }

    public GenericFilterWidgetBuilder<T> AddCustomTitle(string translatedTitle)
    {
        _title = translatedTitle;
        return this;
    }

    public GenericFilterWidgetBuilder<T> AddCustomDescription(string translatedTitle)
    {
        _description = translatedTitle;
        return this;
    }

    internal DesignFilterBase CreateDesignFilterBase(FilterSettings settings)
    {
        var result = new DesignFilterBase(_logicalOperator)
        {
            Converter = _converter,
            LogicalOperator = _logicalOperatorDefaultValue,
            Collection = new DesignFilterCollection
            {
                Adder = () =>
                {
                    // Adder runs when a new condition is requested. It starts the condition from
                    // the first criterion, or leaves Criteria null when that criterion is empty,
                    // and pairs it with that criterion's first operator.
                    Criteria firstFilter = settings.GetFirstCondition();

                    var item = new DesignFilterCondition
                    {
                        Criteria = firstFilter.IsEmpty ? null : firstFilter.Value,
                        Operator = settings.GetFirstOperator(firstFilter),
                        Settings = settings
                    };

                    // The settings for this criterion and operator pair decide whether a starting
                    // value is preselected.
                    var currentSetting = settings.GetSettings(item.Criteria, item.Operator);

                    if (currentSetting.Mode == FilterMode.DataSource)
                    {
                        // For data-source values the first item's value is preselected.
                        item.Value = currentSetting.DataSource.Items[0].Value;
                    }

                    return item;
                }
            },
            OrderIndex = OrderIndex
        };

        // Each preset condition becomes a new DesignFilterCondition bound to these settings, so
        // building twice yields separate condition objects.
        foreach (var condition in _conditions.Select(a => Copy(a, settings)))
        {
            result.Collection.Conditions.Add(condition);
        }

        return result;
    }

    /// <summary>
    /// The first call records the mode. After that, dynamic mode rejects every further criterion,
    /// and fixed mode rejects only a switch to dynamic.
    /// </summary>
    private void SetAndVerifyIsDynamic(bool desiredValue)
    {
        if (!_isDynamic.HasValue)
        {
            _isDynamic = desiredValue;
            return;
        }

        if (_isDynamic.GetValueOrDefault())
        {
            throw new ArgumentException("Dynamic criteria already added");
        }
        if (_isDynamic != desiredValue)
        {
            throw new ArgumentException("Widget already configured as non dynamic");
        }
    }

    private static DesignFilterCondition Copy((object criteria, object op, object value, int orderIndex) condition, FilterSettings settings)
    {
        return new DesignFilterCondition
        {
            Criteria = condition.criteria, 
            Operator = condition.op, 
            Value = condition.value, 
            Settings = settings, 
            OrderIndex = condition.orderIndex
        };
    }
}
