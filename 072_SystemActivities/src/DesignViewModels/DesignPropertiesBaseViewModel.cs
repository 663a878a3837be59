/*
 * Holds design-time state for an activity's properties: its ModelItem, design services, a per-type
 * service registry, a validator and a set of changed property names. An update looks up the
 * property, sets its value and records the name unless the property is not mapped.
 * AcceptChangesAsync then validates, captures the recorded names and clears the set. The captured
 * names are resolved back into properties for the caller. TryConvertPropertyValueAsync turns
 * strings into a property value by trying a persistence widget, a searchable dynamic source, a
 * static data source, a type converter and an implicit conversion, in that order. Subclasses
 * supply property lookup and initialization, and static helpers fill a DesignProperty from
 * attributes and initial data.
 */
using System.Activities.Presentation.Model;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Collections.Immutable;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Activities.DesignViewModels;
using System.Linq;
using System.Activities.ViewModels;
using System.Activities.ViewModels.Utils;
using Newtonsoft.Json.Linq;
using System.Activities.ViewModels.Interfaces;

namespace System.Activities.DesignViewModels
{
    /// <summary>
    /// Subclasses implement the property lookups and initialization, and all other members here
    /// reach properties only through GetPropertyByNameAsync and GetPropertiesAsync.
    /// </summary>
    public abstract class DesignPropertiesBaseViewModel : IDesignerPropertiesViewModel, IDisposable, IDesignerPropertiesViewModelInternal, INotifyPropertyChanged
    {
        private ModelItem _modelItem;
        public ModelItem ModelItem
        {
            get => _modelItem;
            set
            {
                // Comparison is by reference, so assigning the same instance again raises no
                // PropertyChanged, while a distinct but equal instance does.
                if (!ReferenceEquals(_modelItem, value))
                {
                    _modelItem = value;
                    OnPropertyChanged();
                }
            }
        }


        /// <summary>
        /// Keyed by the generic argument T, not by the service's runtime type; created on first
        /// registration and only touched under _servicesLock.
        /// </summary>
        private Dictionary<Type, object> _services;
        private readonly object _servicesLock = new object();

        public T GetActivityRegisteredService<T>()
        {
            lock(_servicesLock)
            {
                if(_services is null)
                {
                    // Before any registration this is default(T): null for reference types, a zero
                    // value for value types.
                    return default;
                }

                return _services.TryGetValue(typeof(T), out var service) ? (T)service : default;
            }
        }
 
        public void RegisterActivityService<T>(T service)
        {
            lock(_servicesLock)
            {
                _services ??= new Dictionary<Type, object>();
                // A second registration for the same T replaces the first.
                _services[typeof(T)] = service;
            }
        }

        public DesignProperty<string> DisplayName { get; set; }

        public virtual IEnumerable<ValidationResult> ValidationErrors => _validator.ValidationResults;

        protected IViewModelBaseDispatcher Dispatcher { get; }

        protected internal IDesignServices Services { get; private set; }
        IDesignServices IDesignerPropertiesViewModelInternal.Services => Services;

        private readonly Lazy<ViewModelOptions> _lazyOptions;
        public ViewModelOptions Options => _lazyOptions.Value;
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Reads the browsable properties and lets ArgumentFilter narrow them to the visible output
        /// arguments.
        /// </summary>
        public async ValueTask<IEnumerable<ReadOnlyDesignProperty>> GetOutArgumentsPropertiesAsync()
        {
            var properties = await GetBrowsablePropertiesAsync();
            return ArgumentFilter.FilterVisibleOutArgumentsProperties(properties);
        }

        public abstract ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null);

        public abstract ValueTask RefreshAsync(IEnumerable<DisplayPropertyValue> activityProperties = null);

        public virtual async ValueTask<AcceptChangesResult> AcceptChangesAsync()
        {
            try
            {
                await ExecuteValidationAsync();
                // Names are captured here, before the finally block clears the set, so they reach
                // the caller.
                return new AcceptChangesResult()
                {
                    ChangedPropertyNames = GetChangedPropertyNames()
                };
            }
            finally
            {
                // Runs even when validation throws, so a failed accept carries no names into the
                // next call and listeners still hear that ValidationErrors may have changed.
                ClearStoredPropertyChanges();
                OnPropertyChanged(nameof(ValidationErrors));
            }
        }

        public abstract ValueTask<ReadOnlyDesignProperty> GetPropertyByNameAsync(string name);
        public abstract ValueTask<IReadOnlyList<ReadOnlyDesignProperty>> GetPropertiesAsync();

        public abstract ValueTask<ReadOnlyObservableCollection<ReadOnlyDesignProperty>> GetBrowsablePropertiesAsync();
        #region IDisposable Support
        private bool _disposedValue = false;

        /// <summary>
        /// Only sets the flag; a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        protected readonly IViewModelValidator _validator;
        /// <summary>
        /// Names of mapped properties modified since the last accept, read and written only under a
        /// lock on the set itself.
        /// </summary>
        protected readonly HashSet<string> _changes = new HashSet<string>();
        private readonly IInternalDynamicDataSourceLoggerProxy _dynamicDataSourceLogger;


        protected DesignPropertiesBaseViewModel() : this(null)
        {
        }

        /// <summary>
        /// services may be null, as the parameterless constructor passes; then the dispatcher falls
        /// back to DesignPropertiesViewModelBaseDispatcher and no logger for unsupported find
        /// requests is resolved.
        /// </summary>
        protected DesignPropertiesBaseViewModel(IDesignServices services)
        {
            Services = services;
            _validator = new ViewModelValidatorImpl(this.GetType());
            // Deferred to the first read of Options, so a subclass override of CreateOptions does
            // not run inside this base constructor; a null result becomes
            // ViewModelOptions.Default.
            _lazyOptions = new Lazy<ViewModelOptions>(() => CreateOptions() ?? ViewModelOptions.Default);
            
            var factory = services?.GetService<IViewModelBaseDispatcherFactory>();
            var dispatcher = factory?.CreateDispatcher(services);

            Dispatcher = dispatcher ?? new DesignPropertiesViewModelBaseDispatcher(services);
            _dynamicDataSourceLogger = services?.GetService<IInternalDynamicDataSourceLoggerProxy>();
        }

        /// <summary>
        /// Returns null for an unknown property. The first matching strategy wins, so a property
        /// with a data source never reaches the converters.
        /// </summary>
        public virtual async ValueTask<object> TryConvertPropertyValueAsync(string propertyName, params string[] values)
        {

            var property = await GetPropertyByNameAsync(propertyName);
            if (property is null)
            {
                return null;
            }

            if (property.Widget is IPersistenceWidget persistableWidget)
            {
                // A persistence widget supplies the value itself, and the given strings are
                // ignored.
                return persistableWidget.GetValue();
            }

            if (TryGetSearchableDataSourceBuilder(property, out var dynamicDataSourceBuilder))
            {
                return await dynamicDataSourceBuilder.FindSelection(values);
            }

            if (property.DataSource is { } dataSource && values is not null)
            {
                // Multiple-choice sources receive every string; single-choice ones only the first,
                // or null for an empty array.
                return dataSource.IsMultipleChoice
                    ? dataSource.FindMultipleSelection(values)
                    : dataSource.FindSingleSelection(values.FirstOrDefault());
            }

            // Properties that accept expressions get no conversion from text and yield null.
            if (property.SupportsExpressions)
            {
                return null;
            }

            // Only exactly one string is converted, and the property's own converter wins over the
            // TypeDescriptor one; e.g. an int property with ["42"] uses the standard
            // Int32Converter and returns 42.
            if (values?.Length == 1)
            {
                var converter = property?.Converter ?? TypeDescriptor.GetConverter(property.Type);
                if (converter is not null && converter.CanConvertFrom(typeof(string)))
                {
                    return converter.ConvertFrom(values?.FirstOrDefault());
                }
            }

            // Reached only when no converter handled the text. A null or empty array yields
            // null here.
            if (values is { Length: > 0 } && property.Converter is null && HasImplicitConversion(property.Type, typeof(string)))
            {
                // Applies only to types that pass HasImplicitConversion against string.
                return CastHelper.Cast(values.First(), property.Type);
            }
            return null;
        }

        /// <summary>
        /// Succeeds only when the property allows dynamic queries, exposes an
        /// IDynamicDataSourceBuilder and that builder supports "FindFeature"; only the last failure
        /// is logged, and ModelItem must be set then because its ItemType goes into the log entry.
        /// </summary>
        private bool TryGetSearchableDataSourceBuilder(ReadOnlyDesignProperty property, out IDynamicDataSourceBuilder dynamicDataSourceBuilder)
        {
            dynamicDataSourceBuilder = null;

            if (!property.SupportsDynamicDataSourceQuery)
            {
                return false;
            }

            var builder = property.GetService<IDynamicDataSourceBuilder>();
            if (builder is null)
            {
                return false;
            }

            if (!builder.SupportsFeature("FindFeature"))
            {
                _dynamicDataSourceLogger?.LogFindFeatureNotSupported(builder.GetType(), ModelItem.ItemType, property.Name);
                return false;
            }

            dynamicDataSourceBuilder = builder;
            return true;
        }

        /// <summary>
        /// An unknown name throws ArgumentException, unlike the conversion and data-source lookups,
        /// which return null.
        /// </summary>
        public virtual async ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            var property = await GetPropertyByNameAsync(propertyName);
            if (property is null)
            {
                throw new ArgumentException($"Property {propertyName} not found in ViewModel {this}", nameof(propertyName));
            }

            ViewModelLogger.Info?.WriteLine(GetType().Name + " UpdateAsync " + propertyName);
            return await UpdateAsyncInternal(property, value);
        }

        private async ValueTask<UpdateViewModelResult> UpdateAsyncInternal(ReadOnlyDesignProperty property, object value)
        {
            // The value is assigned even for a not-mapped property; such a property is just not
            // recorded as a change.
            property.Property.Value = value;
            if (!property.Property.IsNotMapped)
            {
                StorePropertyChange(property.Name);
            }

            var acceptChangesResult = await AcceptChangesAsync();
            List<ReadOnlyDesignProperty> modifiedProperties = new List<ReadOnlyDesignProperty>();
            // Every name in the change set is reported, including names recorded earlier by
            // subclasses; names that no longer resolve to a property are skipped.
            foreach (var name in acceptChangesResult.ChangedPropertyNames)
            {
                var changedProperty = await GetPropertyByNameAsync(name);
                if (changedProperty is not null)
                {
                    modifiedProperties.Add(changedProperty);
                }
            }

            return new UpdateViewModelResult()
            {
                Changes = modifiedProperties
            };
        }

        protected virtual async ValueTask ExecuteValidationAsync(IEnumerable<ValidationResult> externalValidations = null)
        {
            try
            {
                // Runs the validator over all properties with the model-level hooks, then appends
                // external results so they are included when errors are copied onto properties.
                var properties = await GetPropertiesAsync();
                await _validator.ValidateAsync(properties, ValidateModel, ValidateModelAsync);
                
                if (externalValidations is not null)
                {
                    _validator.AddExternalValidations(externalValidations);
                }
                
                PopulatePropertyErrors(properties);
            }
            finally
            {
                // Counted in finally so the count also advances when validation throws;
                // Interlocked keeps concurrent runs from losing increments.
                Interlocked.Increment(ref _validationExecutionCount);
            }
        }

        ValueTask IDesignerPropertiesViewModelInternal.ExecuteValidationAsync() => ExecuteValidationAsync();
        int IDesignerPropertiesViewModelInternal.ValidationExecutionCount => _validationExecutionCount;

        private int _validationExecutionCount = 0;
        private void PopulatePropertyErrors(IReadOnlyList<ReadOnlyDesignProperty> properties)
        {
            foreach (var property in properties)
            {
                // Only the first message per property is kept, and a property with no results gets
                // null, which clears an earlier error.
                property.Property.Error = _validator.GetValidationResults(property.Name).Select(x => x.ErrorMessage).FirstOrDefault();
            }
        }

        /// <summary>
        /// Reports nothing by default; overrides add results that concern the model as a whole.
        /// </summary>
        protected virtual IEnumerable<ValidationResult> ValidateModel()
        {
            yield break;
        }

        protected virtual ValueTask<ICollection<ValidationResult>> ValidateModelAsync()
        {
            return new ValueTask<ICollection<ValidationResult>>(new List<ValidationResult>());
        }

        async ValueTask<IReadOnlyList<string>> IDesignerPropertiesViewModelInternal.UpdateAsyncInternal(ViewModelMutationDelegate mutation)
        {
            // The mutation returns the names it touched; only mapped ones are recorded before
            // accepting.
            var changedPropertyNames = mutation();
            foreach(var propertyName in changedPropertyNames ?? Array.Empty<string>())
            {
                var property = await GetPropertyByNameAsync(propertyName);
                if(property is not null && !property.Property.IsNotMapped)
                {
                    StorePropertyChange(property.Name);
                }
            }

            var acceptChangesResult = await AcceptChangesAsync();
            // A null list still triggers validation but returns null.
            if (changedPropertyNames is null)
            {
                return null;
            }

            // Union keeps the accepted names first and drops duplicates, so accepted [A, B] and
            // mutated [B, C] give [A, B, C]; unmapped mutated names are included too.
            return (acceptChangesResult?.ChangedPropertyNames ?? Array.Empty<string>()).Union(changedPropertyNames).ToArray();
        }

        IReadOnlyList<string> IDesignerPropertiesViewModelInternal.GetChangedPropertyNames() => GetChangedPropertyNames();

        protected void StorePropertyChange(string propertyName)
        {
            // The same monitor guards clearing and reading, and a repeated name is stored once.
            lock (_changes)
            {
                _changes.Add(propertyName);
            }
        }

        protected void StorePropertyChange(DesignProperty property)
        {
            // Not-mapped properties are never reported as changes.
            if (property.IsNotMapped)
            {
                return;
            }

            StorePropertyChange(property.Name);
        }

        protected void ClearStoredPropertyChanges()
        {
            lock (_changes)
            {
                _changes.Clear();
            }
        }

        protected IReadOnlyList<string> GetChangedPropertyNames()
        {
            lock (_changes)
            {
                // Returns a copy, so callers can enumerate it while the set changes.
                return _changes.ToArray();
            }
        }

        public virtual async ValueTask<object> GetDataSourceByText(string propertyName, string text = null)
        {

            var property = await GetPropertyByNameAsync(propertyName);
            // Null for an unknown property or a data source without items; otherwise the result of
            // the source's Search for the text.
            if (property is null || property.DataSource?.Items is null)
            {
                return null;
            }

            var source = property.DataSource.Search(text);
            return source;
        }

        public virtual async ValueTask<object> GetDataSourceByIds(string propertyName, params string[] ids)
        {
            var property = await GetPropertyByNameAsync(propertyName);
            // Same guards as GetDataSourceByText, then looks up items by their ids.
            if (property is null || property.DataSource?.Items is null)
            {
                return null;
            }

            return property.DataSource.FindByIds(ids);
        }

        protected static ReadOnlyDesignProperty Wrap(DesignProperty property)
        {
            if (property is null)
            {
                return null;
            }
            else
            {
                var t = property.GetType();
                // Matches only when the runtime type is exactly DesignProperty<T>;
                // DesignOutArgument<T> is generic but its definition is not DesignProperty<>, so
                // it gets the non-generic wrapper.
                if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(DesignProperty<>)))
                {
                    var arg = t.GetGenericArguments()[0];
                    return (ReadOnlyDesignProperty)Activator.CreateInstance(typeof(ReadOnlyDesignProperty<>).MakeGenericType(arg), property);
                }
                else
                {
                    return new ReadOnlyDesignProperty(property);
                }
            }
        }

        protected static void InitializeIsBrowsable(DesignProperty property, PropertyInfo propertyInfo)
        {
            var browsable = propertyInfo.GetCustomAttribute<BrowsableAttribute>(true);
            // A property without [Browsable] counts as browsable; inherited attributes are
            // included.
            property.IsBrowsable = browsable is null || browsable.Browsable;
        }

        protected static void InitializeIsNotMapped(DesignProperty property, PropertyInfo propertyInfo)
        {
            var notMapped = propertyInfo.GetCustomAttribute<NotMappedPropertyAttribute>(true);
            // Not-mapped properties are later left out of the change set by StorePropertyChange.
            property.IsNotMapped = notMapped is not null;
        }

        protected static void InitializeValidation(DesignProperty property, PropertyInfo propertyInfo)
        {
            var validationAttributes = (ValidationAttribute[])propertyInfo.GetCustomAttributes(typeof(ValidationAttribute), true);
            property.ValidationAttributes = validationAttributes;

            // Only ever sets IsRequired to true; without [Required] the earlier value stays.
            if (validationAttributes.OfType<System.ComponentModel.DataAnnotations.RequiredAttribute>().Any())
            {
                property.IsRequired = true;
            }
        }

        protected static void Initialize(DesignProperty property, DisplayPropertyValue initialData)
        {
            // Null data leaves the property untouched.
            if (initialData == null)
            {
                return;
            }

            // Each field is overwritten, including an IsRequired set by InitializeValidation,
            // except OrderIndex and ColumnOrder, which keep their current values when the data has
            // none.
            property.DisplayName = initialData.DisplayName;
            property.Category = initialData.Category;
            property.Value = initialData.Value;
            property.Tooltip = initialData.Tooltip;
            property.IsRequired = initialData.IsRequired;
            property.IsPrincipal = initialData.IsPrincipal;
            property.IsVisible = initialData.IsVisible;
            property.Widget = initialData.Widget;
            property.HasActivityPropertyRequired = initialData.HasRequiredArgument;
            property.IsRequiredHandledByActivity = initialData.IsRequiredHandledByActivity;
            property.Placeholder = initialData.Placeholder;
            property.EditPlaceholder = initialData.EditPlaceholder;
            property.OrderIndex = initialData.OrderIndex ?? property.OrderIndex;
            property.ColumnOrder = initialData.ColumnOrder ?? property.ColumnOrder;

            // The property named DisplayName is hidden whatever initialData.IsVisible says.
            if (property.Name == nameof(property.DisplayName))
            {
                property.IsVisible = false;
            }
        }

        /// <summary>
        /// True when the type declares a public static implicit operator that takes the type itself
        /// and returns targetType, such as an operator string(SomeType value) for targetType
        /// string.
        /// </summary>
        private static bool HasImplicitConversion(Type baseType, Type targetType) =>
            baseType.GetMethods(BindingFlags.Public | BindingFlags.Static)
            .Where(mi => mi.Name == "op_Implicit" && mi.ReturnType == targetType)
            .Any(mi =>
            {
                ParameterInfo pi = mi.GetParameters().FirstOrDefault();
                return pi != null && pi.ParameterType == baseType;
            });

        /// <summary>
        /// Returning null from an override also yields ViewModelOptions.Default, through the lazy
        /// factory set in the constructor.
        /// </summary>
        protected virtual ViewModelOptions CreateOptions()
        {
            return ViewModelOptions.Default;
        }
    }
}
