/*
 * Builds and serves the design-time property list for an activity. InitializeAsync walks the
 * cached property grid, creates one design property per entry through the factory, takes metadata
 * from the model item and values from the supplied activity properties, and stores the wrapped
 * results in Properties. A browsable-only collection and a name lookup are derived lazily from
 * that list. RefreshAsync only copies new values into properties found by name, so it finds
 * nothing until InitializeAsync has filled the list. Both paths run validation and notify
 * listeners that Properties changed.
 */
using System.Activities.DesignViewModels.Interfaces;
using System.Activities.ViewModels;
using System.Activities.ViewModels.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Designer.BackEnd;

namespace System.Activities.DesignViewModels;

public sealed class DefaultDesignPropertiesViewModel : DesignPropertiesBaseViewModel
{
    /// <summary>
    /// Starts empty and is replaced as a whole by each InitializeAsync; the two lazy views below
    /// read it only when they are first evaluated.
    /// </summary>
    private IReadOnlyList<ReadOnlyDesignProperty> Properties { get; set; }

    private ReadOnlyObservableCollection<ReadOnlyDesignProperty>? BrowsableProperties => _lazyBrowsableProperties?.Value;
    /// <summary>
    /// Lazy so the browsable collection is built only on first use; InitBrowsableProperties decides
    /// when it is replaced.
    /// </summary>
    private Lazy<ReadOnlyObservableCollection<ReadOnlyDesignProperty>>? _lazyBrowsableProperties;

    private IReadOnlyDictionary<string, ReadOnlyDesignProperty>? PropertiesByName => _lazyPropertiesByName?.Value;
    /// <summary>
    /// Name lookup built on first use; ToDictionary throws if two properties share a name.
    /// </summary>
    private Lazy<IReadOnlyDictionary<string, ReadOnlyDesignProperty>>? _lazyPropertiesByName;

    private readonly IInternalDesignPropertyFactory _designPropertyFactory;
    private readonly IInternalPropertyGridProvider _propertyGridProvider;

    
    public DefaultDesignPropertiesViewModel(IDesignServices services) : base(services)
    {
        if (services is null) { throw new ArgumentNullException(nameof(services)); }
        // Both services are resolved once and are required; if either is missing, construction
        // fails with an ArgumentException naming services.
        _designPropertyFactory = services.GetService<IInternalDesignPropertyFactory>() ?? throw new ArgumentException("Service IInternalDesignPropertyFactory is required", nameof(services));
        _propertyGridProvider = services.GetService<IInternalPropertyGridProvider>() ?? throw new ArgumentException("Service IInternalPropertyGridProvider is required", nameof(services));

        Properties = Array.Empty<ReadOnlyDesignProperty>();
        // Sets up the lazy views over the empty list, so the getters work even before
        // InitializeAsync runs.
        InitBrowsableProperties();
        InitPropertiesByName();

    }

    public override ValueTask<IReadOnlyList<ReadOnlyDesignProperty>> GetPropertiesAsync()
    {
        return ValueTask.FromResult(Properties);
    }

    public override ValueTask<ReadOnlyObservableCollection<ReadOnlyDesignProperty>> GetBrowsablePropertiesAsync()
    {
        return ValueTask.FromResult(BrowsableProperties);
    }

    public override ValueTask<ReadOnlyDesignProperty?> GetPropertyByNameAsync(string name)
    {
        // An unknown name leaves desProperty null, and that null is the result.
        PropertiesByName.TryGetValue(name, out var desProperty);
        return ValueTask.FromResult(desProperty);
    }

    public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue>? activityProperties = null)
    {
        using var operation = Profiler.Instance?.Operation(GetType());
        try
        {
            // ToArray runs the deferred GetProperties sequence exactly once, so the views built
            // next see a fixed list.
            Properties = GetProperties(activityProperties)
                         .Select(Wrap)
                         .ToArray();
            InitBrowsableProperties();
            InitPropertiesByName();

            await ExecuteValidationAsync();
        }
        finally
        {
            // In finally so listeners are notified even when building or validation throws.
            OnPropertyChanged(nameof(Properties));
        }
    }

    public override async ValueTask RefreshAsync(IEnumerable<DisplayPropertyValue>? activityProperties = null)
    {
        using var operation = Profiler.Instance?.Operation(GetType());
        // Null or empty input is only logged: nothing is updated, validated or notified.
        if (activityProperties?.Any() != true) { ViewModelLogger.Info?.WriteLine(GetType().Name + ".RefreshAsync was called with no items"); return; }
        try
        {
            foreach (var activityProperty in activityProperties)
            {
                var desProperty = await GetPropertyByNameAsync(activityProperty.Name);
                // Incoming names with no matching property are skipped; only existing properties
                // receive a value.
                if (desProperty != null) { desProperty.Property.Value = activityProperty.Value; }
            }
            await ExecuteValidationAsync();
        }
        finally
        {
            OnPropertyChanged(nameof(Properties));
        }
    }

    private IEnumerable<DesignProperty> GetProperties(IEnumerable<DisplayPropertyValue>? activityProperties)
    {
        // A null argument or a missing model item gives an empty lookup, so every grid entry still
        // yields a property, just without that data.
        var activityPropertiesByName = (activityProperties?.ToDictionary(x => x.Name, x => x) ?? null) ?? new Dictionary<string, DisplayPropertyValue>();
        var modelPropertiesByName = (ModelItem?.Properties.ToDictionary(x => x.Name, x => x) ?? null) ?? new Dictionary<string, Activities.Presentation.Model.ModelProperty>();
            
        var cachedPropertyGrid = _propertyGridProvider.GetPropertyGrid();
        foreach (var property in cachedPropertyGrid)
        {
            var type = typeof(object);
            // Entries absent from the model item are created for object; modelProperty then stays
            // null and the metadata block below is skipped.
            if (modelPropertiesByName.TryGetValue(property.Name, out var modelProperty)) { type = modelProperty.PropertyType!; }

            var desProp = _designPropertyFactory.CreateInstanceFor(type);

            desProp.Name = property.Name;
            desProp.DisplayName = property.DisplayName;
            desProp.IsVisible = true;
            if (modelProperty is not null)
            {
                desProp.IsBrowsable = modelProperty.IsBrowsable;
                desProp.IsNotMapped = modelProperty.Attributes.OfType<NotMappedPropertyAttribute>().Any();
                desProp.IsRequired = modelProperty.Attributes.OfType<ComponentModel.DataAnnotations.RequiredAttribute>().Any();
                desProp.ValidationAttributes = modelProperty.Attributes.OfType<ComponentModel.DataAnnotations.ValidationAttribute>().ToArray();
            }

            if (activityPropertiesByName.TryGetValue(property.Name, out var activityProperty))
            {
                // A value is applied only when the caller supplied one under the same name.
                Initialize(desProp, activityProperty);
            }

            yield return desProp;
        }
    }

    private void InitBrowsableProperties()
    {
        // An existing lazy that has not been evaluated is kept, because its lambda will read the
        // current Properties when it first runs; only one already evaluated over an old list is
        // replaced.
        if (_lazyBrowsableProperties?.IsValueCreated == false) { return; }
        _lazyBrowsableProperties = new(() => new(new(Properties.Where(x => x.IsBrowsable))));
    }

    private void InitPropertiesByName()
    {
        // Same rule as InitBrowsableProperties: only an already-built lookup is replaced.
        if (_lazyPropertiesByName?.IsValueCreated == false) { return; }
        _lazyPropertiesByName = new(() => DictionaryExtensions.AsReadOnly(Properties.ToDictionary(x => x.Name, x => x)));
    }
}
