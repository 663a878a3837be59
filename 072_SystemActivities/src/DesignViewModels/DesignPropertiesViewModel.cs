namespace System.Activities.DesignViewModels
{
    using System.Activities.ViewModels.Utils;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Activities;

    /// <summary>
    /// Base class for property editors.
    /// </summary>
    public abstract class DesignPropertiesViewModel : DesignPropertiesBaseViewModel, IDesignerPropertiesViewModel, IDesignerPropertiesViewModelInternal
    {
        /// <summary>
        /// Rule names to run, keyed by the object and property name whose change triggers them.
        /// Filled by RegisterDependency and wired up in ProcessDependencies.
        /// </summary>
        private readonly Dictionary<NotificationSource, ISet<string>> _notifications = new Dictionary<NotificationSource, ISet<string>>();
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        private bool _shouldPersistValuesChangedDuringInit;
        /// <summary>
        /// Count of rule executions in progress, changed only with Interlocked. While it is above
        /// zero, OnChanged raises no Changed event, so changes made by rules are not reported as
        /// user edits.
        /// </summary>
        private int _executing;
        private readonly IViewModelRulesExecutor _executor;
        /// <summary>
        /// Built on first lookup from Properties. It is replaced in InitializeProperties, so a
        /// lookup made before initialization sees an empty dictionary that is then discarded.
        /// </summary>
        private Lazy<IReadOnlyDictionary<string, ReadOnlyDesignProperty>> _lazyPropertiesDict;

        /// <summary>
        /// Initializes a new instance of <see cref="DesignPropertiesViewModel" /> with the given services.
        /// This constructor sets the services, instantiates the rules executor and sets properties.
        /// </summary>
        /// <param name="services">Design services.</param>
        protected DesignPropertiesViewModel() : this(null)
        {
        }

        protected DesignPropertiesViewModel(IDesignServices? services)
            : base(services)
        {
            // The executor is built from the runtime type, and its start and finish events drive
            // the _executing counter.
            _executor = new ViewModelRulesExecutorImpl(GetType());
            _executor.ExecutionStarted += Executor_ExecutionStarted;
            _executor.ExecutionFinished += Executor_ExecutionFinished;

            BrowsableProperties = new ReadOnlyObservableCollection<ReadOnlyDesignProperty>(new ObservableCollection<ReadOnlyDesignProperty>());
            Properties = Array.Empty<ReadOnlyDesignProperty>();
            _lazyPropertiesDict = new(PropertiesDictFactory);

            // A dispatcher factory from the services wins. If services is null or gives no
            // factory, the default dispatcher is used, and it is handed the null services as is.
            var dispatcher = services?.GetService<IViewModelDispatcherFactory>()?.CreateDispatcher(services);
            if (dispatcher is null)
            {
                dispatcher = new DesignPropertiesViewModelDispatcher(services);
            }
            Dispatcher = dispatcher;
        }

        /// <inheritdoc/>
        public event EventHandler? Changed;

        /// <inheritdoc/>
        public ReadOnlyObservableCollection<ReadOnlyDesignProperty> BrowsableProperties { get; private set; }

        /// <inheritdoc/>
        public IReadOnlyList<ReadOnlyDesignProperty> Properties { get; private set; }

        /// <inheritdoc/>
        public override ValueTask<ReadOnlyDesignProperty?> GetPropertyByNameAsync(string name)
        {
            // An unknown name leaves property null, so the result is null rather than an
            // exception.
            _lazyPropertiesDict.Value.TryGetValue(name, out var property);
            return ValueTask.FromResult(property);
        }

        /// <summary>
        /// The dispatcher used to dispatch updates to the view model.
        /// </summary>
        protected IViewModelDispatcher Dispatcher { get; }

        private void Executor_ExecutionStarted(object? sender, EventArgs e)
            => Interlocked.Increment(ref _executing);

        private void Executor_ExecutionFinished(object? sender, EventArgs e)
            => Interlocked.Decrement(ref _executing);

        /// <summary>
        /// Implement this method to setup your view model.
        /// </summary>
        protected virtual void InitializeModel()
        {
        }

        /// <summary>
        /// Implement this method to setup your view model asynchronously, e.g. querying a network resource.
        /// </summary>
        protected virtual ValueTask InitializeModelAsync()
            => default;

        /// <summary>
        /// Override this method to set up rules.
        /// </summary>
        /// <example>
        /// <code language="cs">
        /// protected override void InitializeRules()
        /// {
        ///     Rule("CalculateDerivedProp", () => DerivedProp.Value = RawMaterial + Cost);
        /// }
        /// </code>
        /// </example>
        protected virtual void InitializeRules()
        {
        }

        /// <summary>
        /// Override this method to set up rules asynchronously, e.g. querying a network resource.
        /// </summary>
        protected virtual ValueTask InitializeRulesAsync()
            => default;

        /// <summary>
        /// These wrappers exist so each virtual async step gets its own profiler scope.
        /// Profiler.Instance may be null, and using a null resource is allowed.
        /// </summary>
        private async Task _InitializeModelAsync()
        {
            using var _ = Activities.ViewModels.Utils.Profiler.Instance?.Operation(GetType(), nameof(InitializeModelAsync));
            await InitializeModelAsync();
        }

        private async Task _InitializeRulesAsync()
        {
            using var _ = Activities.ViewModels.Utils.Profiler.Instance?.Operation(GetType(), nameof(InitializeRulesAsync));
            await InitializeRulesAsync();
        }

        /// <summary>
        /// Run the initialization code for the view model: initialize the model and the rules
        /// as well as run the rules.
        /// </summary>
        /// <param name="activityProperties">Properties of the original component.</param>
        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue>? activityProperties = null)
        {
            using var _ = Activities.ViewModels.Utils.Profiler.Instance?.Operation(GetType(), nameof(InitializeAsync));
            // A null input is treated as no stored values, so every property keeps its default.
            activityProperties ??= Enumerable.Empty<DisplayPropertyValue>();
            try
            {
                // The order matters. Properties must exist before the model and rules code touches
                // them. Rules must be registered before dependencies are collected. Dependencies
                // must be collected before rules run. Handlers are attached only after the first
                // run, so values set during it are not recorded as changes.
                InitializeProperties(activityProperties);
                InitializeModel();
                await _InitializeModelAsync();
                InitializeRules();
                await _InitializeRulesAsync();
                AutoRegisterDependencies();
                ManualRegisterDependencies();
                try
                {
                    await _executor.ExecuteAll();
                    await ExecuteValidationAsync(_executor.Errors);
                }
                finally
                {
                    // ValidationErrors is announced even if a rule or validation throws, so the
                    // view does not keep stale errors.
                    OnPropertyChanged(nameof(ValidationErrors));
                }
                ProcessDependencies();
                if (_shouldPersistValuesChangedDuringInit)
                {
                    // Only values that differ from the stored ones are marked. Properties with no
                    // stored value are never marked here.
                    MarkChangedPropertiesAccordingly(activityProperties);
                }
            }
            finally
            {
                // Raised whether or not initialization succeeded, so the view picks up whatever
                // properties were loaded.
                OnPropertyChanged(nameof(Properties));
            }
        }

        /// <summary>
        /// Update properties without calling view model initialization code and rules
        /// registration.
        /// </summary>
        /// <param name="activityProperties">Properties of the original component.</param>
        public override async ValueTask RefreshAsync(IEnumerable<DisplayPropertyValue>? activityProperties = null)
        {
            using var _ = Activities.ViewModels.Utils.Profiler.Instance?.Operation(GetType(), nameof(RefreshAsync));
            activityProperties ??= Enumerable.Empty<DisplayPropertyValue>();
            try
            {
                foreach (var activityProperty in activityProperties)
                {
                    // Stored values with no matching design property are ignored.
                    var property = await GetPropertyByNameAsync(activityProperty.Name);
                    if (property != null)
                    {
                        // Setting the value here fires the PropertyChanged handlers attached at
                        // init. Rules can then be marked dirty and changes recorded.
                        property.Property.Value = activityProperty.Value;
                    }
                }
                try
                {
                    // Every rule runs again, not just the dirty ones. This differs from
                    // AcceptChangesAsync, which calls Execute.
                    await _executor.ExecuteAll();
                    await ExecuteValidationAsync(_executor.Errors);
                }
                finally
                {
                    OnPropertyChanged(nameof(ValidationErrors));
                }
            }
            finally
            {
                OnPropertyChanged(nameof(Properties));
            }
        }

        async ValueTask<IReadOnlyList<string>?> IDesignerPropertiesViewModelInternal.UpdateAsyncInternal(ViewModelMutationDelegate mutation)
        {
            // The mutation runs first, so its property changes mark rules dirty. Those rules then
            // run inside AcceptChangesAsync.
            mutation();
            return (await AcceptChangesAsync())?.ChangedPropertyNames;
        }

        private IReadOnlyDictionary<string, ReadOnlyDesignProperty> PropertiesDictFactory()
        {
            var dict = new Dictionary<string, ReadOnlyDesignProperty>();
            foreach (var property in Properties)
            {
                // Property names must be unique. A duplicate is raised when the dictionary is
                // first built, not when the properties are loaded.
                if (dict.ContainsKey(property.Name))
                {
                    throw new InvalidOperationException($"Duplicate design property with name: {property.Name}.");
                }
                dict[property.Name] = property;
            }
            return Activities.ViewModels.Utils.DictionaryExtensions.AsReadOnly(dict);
        }

        /// <summary>
        /// Registers a view model rule with the provided name to be executed when dependent properties change. The rule is also executed once on initialization.
        /// </summary>
        /// <param name="ruleName">Rule name to be registered, must be unique.</param>
        /// <param name="rule">Synchronous rule delegate.</param>
        protected void Rule(string ruleName, Action rule)
            => _executor.RegisterRule(ruleName, rule, true);

        /// <summary>
        /// Registers a view model rule with the provided name to be executed when dependent properties change.
        /// </summary>
        /// <param name="ruleName">Rule name to be registered, must be unique.</param>
        /// <param name="rule">Synchronous rule delegate.</param>
        /// <param name="runOnInit">If true, rule will be executed once on initialization.</param>
        protected void Rule(string ruleName, Action rule, bool runOnInit)
            => _executor.RegisterRule(ruleName, rule, runOnInit);

        /// <summary>
        /// Registers a view model rule with the provided name to be executed when dependent properties change.
        /// </summary>
        /// <param name="ruleName">Rule name to be registered, must be unique.</param>
        /// <param name="rule">Asynchronous rule delegate, e.g. for doing network requests.</param>
        protected void Rule(string ruleName, Func<Task> rule)
            => _executor.RegisterRule(ruleName, rule, true);

        /// <summary>
        /// Registers a view model rule with the provided name to be executed when dependent properties change.
        /// </summary>
        /// <param name="ruleName">Rule name to be registered, must be unique.</param>
        /// <param name="rule">Asynchronous rule delegate.</param>
        /// <param name="runOnInit">If true, rule will be executed once on initialization.</param>
        protected void Rule(string ruleName, Func<Task> rule, bool runOnInit)
            => _executor.RegisterRule(ruleName, rule, runOnInit);

        private void InitializeProperties(IEnumerable<DisplayPropertyValue> activityProperties)
        {
            // ToArray forces the lazy iterator once, so each property is created and initialized a
            // single time. Both lists then share the same instances.
            var props = LoadProperties(activityProperties).ToArray();

            var browsable = new ObservableCollection<ReadOnlyDesignProperty>(props
                .Where(x => x.IsBrowsable)
                .ToArray()
                .Select(Wrap));
            // Properties and BrowsableProperties wrap the same DesignProperty objects, each
            // through a separate Wrap call.
            Properties = props.Select(Wrap).ToArray();
            BrowsableProperties = new ReadOnlyObservableCollection<ReadOnlyDesignProperty>(browsable);
            _lazyPropertiesDict = new(PropertiesDictFactory);
        }

        private static IReadOnlyDictionary<string, DisplayPropertyValue> ToDictionary(IEnumerable<DisplayPropertyValue> activityProperties)
        {
            var result = new Dictionary<string, DisplayPropertyValue>();
            foreach (var property in activityProperties)
            {
                if (result.ContainsKey(property.Name))
                {
                    // Duplicate names among the stored values are rejected outright rather than
                    // letting the last one win.
                    throw new InvalidOperationException("Duplicated property Name found: " + property.Name);
                }
                result[property.Name] = property;
            }
            return result;
        }

        private IEnumerable<DesignProperty> LoadProperties(IEnumerable<DisplayPropertyValue> activityProperties)
        {
            var activityPropsDict = ToDictionary(activityProperties);
            int index = 0;

            // Only public instance properties whose type is a DesignProperty are picked up.
            var designProperties = GetType().GetProperties().Where(p => p.PropertyType.Is<DesignProperty>())
                // Order by inheritance level, then by metadata token (so base type properties are before derived type ones).
                // Done by concatenating the inheritance level of the declaring type with the metadata token.
                // Since metadata tokens are a few bytes, no conflicts can result due to the concatenation.
                .OrderBy(p => (GetTypeHierarchyLevel(p.DeclaringType) << 32) + p.MetadataToken);
            foreach (var p in designProperties)
            {
                var dprop = (DesignProperty?)p.GetValue(this);
                if (dprop == null)
                {
                    // A null property is filled with a new instance of its declared type, which
                    // needs a public parameterless constructor.
                    dprop = (DesignProperty?)Activator.CreateInstance(p.PropertyType);
                    p.SetValue(this, dprop);
                }
                try
                {
                    dprop!.IsVisible = true;
                    dprop.Name = p.Name;
                    // OrderIndex follows the sorted order and starts at 0 across all properties,
                    // browsable or not.
                    dprop.OrderIndex = index++;
                    // A missing stored value leaves activityProperty null, and Initialize receives
                    // that null.
                    activityPropsDict.TryGetValue(p.Name, out var activityProperty);
                    InitializeIsBrowsable(dprop, p);
                    InitializeIsNotMapped(dprop, p);
                    InitializeValidation(dprop, p);
                    Initialize(dprop, activityProperty);
                }
                catch
                {
                    throw;
                }
                yield return dprop;
            }
        }

        /// <summary>
        /// This method is called on initialization and is empty by default. Override it to dynamically register automatic dependencies
        /// on ValueChanging events for design properties. Dependencies registered on the DesignProperty: if the source dependant design property gets marked dirty
        /// designer panel triggers dependant rule. Override AutoRegisterDependencies to add more auto dependancies - but make sure you filter it properly.
        /// </summary>
        protected virtual void AutoRegisterDependencies()
        {
        }

        /// <summary>
        /// Adds debugging details for the rule with the given name.
        /// </summary>
        /// <param name="ruleName">Rule name.</param>
        /// <param name="ruleDebuggingDetails">Debugging details of the rule.</param>
        protected void AutoAddRuleDebuggingDetails(string ruleName, string ruleDebuggingDetails) => _executor.AddRuleDebuggingDetails(ruleName, ruleDebuggingDetails);

        /// <summary>
        /// This method is called on initialization and is empty by default. Override it to manually register rules to be executed when a certain
        /// event is raised by your own implementation. If you're reacting to an <see cref="INotifyPropertyChanged.PropertyChanged"/> event that
        /// is not raised by a design property, use <see cref="RegisterDependency(object, string, string)" /> - otherwise see other documentation.
        /// </summary>
        protected virtual void ManualRegisterDependencies()
        {
        }

        /// <summary>
        /// Registers a rule to be executed when the given property of the source changes.
        /// </summary>
        /// <param name="source">Object raising <see cref="INotifyPropertyChanged.PropertyChanged"/>.</param>
        /// <param name="propertyName">Name of the property to react to.</param>
        /// <param name="ruleName">Rule name. Must be unique.</param>
        protected void RegisterDependency(object source, string? propertyName, string ruleName)
        {
            if (ruleName is null)
            {
                throw new ArgumentNullException(nameof(ruleName));
            }

            if (source is null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (source is not INotifyPropertyChanged notifyPropertyChanged)
            {
                // A source that does not raise PropertyChanged is skipped without error, so no
                // rule is registered for it.
                return;
            }
            var key = new NotificationSource(notifyPropertyChanged, propertyName);
            if (!_notifications.TryGetValue(key, out var rules))
            {
                rules = new HashSet<string>();
                _notifications[key] = rules;
            }
            // The set ignores a rule registered twice for the same source and property.
            rules.Add(ruleName);
        }

        /// <summary>
        /// Marks the rule as always executing, regardless of the trigger.
        /// </summary>
        /// <param name="ruleName">Rule name. Must be unique.</param>
        protected void RegisterDependencyAlwaysUpdate(string ruleName)
        {
            if (ruleName is null)
            {
                throw new ArgumentNullException(nameof(ruleName));
            }

            _executor.MarkAlwaysDirtyRule(ruleName);
        }

        private void ProcessDependencies()
        {
            // rule dependencies
            var ruleNames = _executor.GetRuleNames().ToDictionary(x => x, _ => false);

            // Each rule that has a source is marked. Any rule left unmarked runs on every Execute.
            foreach (var (source, rules) in _notifications)
            {
                ProcessDependency(source, rules);
                foreach (var ruleName in rules)
                {
                    // A rule name that is not registered with the executor is added here rather
                    // than failing.
                    ruleNames[ruleName] = true;
                }
            }

            foreach (var entry in ruleNames)
            {
                var (ruleName, hasDependencies) = entry;
                if (!hasDependencies)
                {
                    RegisterDependencyAlwaysUpdate(ruleName);
                }
            }

            // free properties
            var designProperties = Properties.Select(x => x.Property);
            var source2Props = _notifications.Keys.Select(x => x.Source);
            // Design properties that feed no rule still get recorded as changes and still raise
            // Changed.
            var freeProperties = designProperties.Except(source2Props);
            foreach (var freeProperty in freeProperties)
            {
                freeProperty.PropertyChanged += FreePropertyEventHandler;
                AddDisposable(new Disposable(() => freeProperty.PropertyChanged -= FreePropertyEventHandler));
            }
        }

        private void ProcessDependency(INotificationSource source, ISet<string> rules)
        {
            source.Source.PropertyChanged += EventHandler;
            AddDisposable(new Disposable(() => source.Source.PropertyChanged -= EventHandler));

            void EventHandler(object? sender, PropertyChangedEventArgs e)
            {
                // A handler fires for one property name only. A null PropertyName (changes to all
                // properties) does not match unless null was registered.
                if (e.PropertyName != source.PropertyName)
                {
                    return;
                }

                ViewModelLogger.Info?.WriteLine($"{GetType().Name} property changed: {source.PropertyName}");

                // A change from a source that is not a DesignProperty always marks its rules
                // dirty. A DesignProperty does so only when it is triggering rules.
                if (sender is not DesignProperty dp || dp.IsTriggeringRules)
                {
                    _executor.MarkDirtyRules(source, rules);
                }

                if (sender is DesignProperty designProperty)
                {
                    StorePropertyChange(designProperty);
                }

                OnChanged();
            }
        }

        /// <summary>
        /// Adds a disposable instance that will dispose when the view model is disposed.
        /// </summary>
        /// <param name="disposable">Object to dispose.</param>
        protected void AddDisposable(IDisposable disposable)
        {
            lock (_disposables)
            {
                _disposables.Add(disposable);
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                lock (_disposables)
                {
                    var exceptions = new List<Exception>();
                    var disposables = _disposables.ToArray();
                    _disposables.Clear();
                    // Items are disposed in reverse order of adding. Every one is attempted, and
                    // all failures are then thrown together.
                    foreach (var disposable in disposables.Reverse())
                    {
                        try
                        {
                            disposable.Dispose();
                        }
                        catch (Exception ex)
                        {
                            exceptions.Add(ex);
                        }
                    }
                    if (exceptions.Count > 0)
                    {
                        throw new AggregateException(exceptions);
                    }
                }
            }
        }

        private void FreePropertyEventHandler(object? sender, PropertyChangedEventArgs e)
        {
            // Changes to Error alone are not treated as value edits.
            if (e.PropertyName == "Error")
            {
                return;
            }

            if (sender is DesignProperty designProperty)
            {
                StorePropertyChange(designProperty);
            }

            OnChanged();
        }

        /// <inheritdoc/>
        public override async ValueTask<AcceptChangesResult> AcceptChangesAsync()
        {
            try
            {
                // Only dirty or always-update rules run here.
                await _executor.Execute();
                await ExecuteValidationAsync(_executor.Errors);
                return new AcceptChangesResult
                {
                    ChangedPropertyNames = GetChangedPropertyNames()
                };
            }
            finally
            {
                // Recorded changes are cleared even on failure, so the next accept starts empty.
                ClearStoredPropertyChanges();
                OnPropertyChanged(nameof(ValidationErrors));
            }
        }

        /// <summary>
        /// Raise the changed event and execute pending rules.
        /// </summary>
        protected virtual void OnChanged()
        {
            // This is an atomic read of the counter. Changed is held back while rules are
            // executing.
            if (Interlocked.CompareExchange(ref _executing, 0, 0) == 0)
            {
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc/>
        public override ValueTask<IReadOnlyList<ReadOnlyDesignProperty>?> GetPropertiesAsync()
            => new(Properties);

        /// <inheritdoc/>
        public override ValueTask<ReadOnlyObservableCollection<ReadOnlyDesignProperty>?> GetBrowsablePropertiesAsync()
            => new(BrowsableProperties);

        /// <summary>
        /// Activates tracking of property values changed during initialization.
        /// </summary>
        /// <remarks>
        /// Should be used for databound activities, as they expect updated values after editing.
        /// When used in Studio, the data will get persisted (if changed) as soon as the properties view is opened.
        /// </remarks>
        public void PersistValuesChangedDuringInit() => _shouldPersistValuesChangedDuringInit = true;

        private void MarkChangedPropertiesAccordingly(IEnumerable<DisplayPropertyValue> activityProperties)
        {
            // ToDictionary throws on a duplicate name. Duplicates were already rejected during
            // loading.
            var propDictionary = activityProperties.ToDictionary(p => p.Name, p => p.Value);
            foreach (var property in Properties.Where(p => propDictionary.TryGetValue(p.Name, out var value) && ObjectValuesAreDifferent(p.Value, value)))
            {
                StorePropertyChange(property.Name);
            }
        }

        internal static long GetTypeHierarchyLevel(Type? t)
        {
            // Example: a direct subclass of object gives 2 (itself plus object). A null type gives
            // 0.
            return t is null ? 0 : 1 + GetTypeHierarchyLevel(t.BaseType);
        }

        internal static bool ObjectValuesAreDifferent(object? firstValue, object? secondValue)
        {
            var areDifferent = false;
            // Example: null against 0 is different, null against null is not. Otherwise the first
            // value's Equals decides.
            if ((firstValue is null) != (secondValue is null))
            {
                areDifferent = true;
            }
            else if (firstValue is not null)
            {
                areDifferent = !firstValue.Equals(secondValue);
            }

            return areDifferent;
        }
    }
}
