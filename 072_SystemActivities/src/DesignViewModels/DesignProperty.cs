/*
 * A design-time model of one activity property. It holds a value together with display, layout,
 * data-source and validation metadata, and raises PropertyChanging and PropertyChanged around each
 * effective change. Most setters go through SetField, which stays silent when the value is
 * unchanged. Value has its own path: it checks the value with CheckValue, records the owning
 * property in DesignPropertyValueExtender, and also reports flips of HasValue. Validators sit in
 * an immutable list that is swapped atomically, services in a dictionary guarded by a lock, and
 * menu actions in a dictionary keyed by id that is created on first use.
 */
using System.Activities.Presentation.Model;
using System.Activities.ViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Activities.ViewModels.Resources;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Activities.ViewModels.Helpers;

namespace System.Activities.DesignViewModels
{
    public class DesignProperty : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Sentinel: assigning this exact instance to Value re-raises the notifications and
        /// OnValueChanged for the current value without changing it.
        /// </summary>
        public static readonly object AlwaysUpdate = new object();
        private Dictionary<Type, object> _services;
        private readonly object _servicesLock = new object();
        /// <summary>
        /// Replaced wholesale on each add, so a list already read through Validators is a snapshot
        /// that later additions do not alter.
        /// </summary>
        private ImmutableList<IAsyncValidator> _validators = ImmutableList<IAsyncValidator>.Empty;

        /// <summary>
        /// Stays null until the first AddMenuAction, so every menu method below must tolerate null.
        /// </summary>
        private Dictionary<string, MenuAction> _menuActions;

        public IReadOnlyList<ValidationAttribute> ValidationAttributes { get; internal set; } = Array.Empty<ValidationAttribute>();

        public DesignProperty()
        {
            Id = Guid.NewGuid();
            OrderIndex = -1;
            ColumnOrder = -1;
        }

        public DesignProperty(Guid id)
        {
            Id = id;
            OrderIndex = -1;
            ColumnOrder = -1;
        }

        private object _value;
        private bool _isReadOnly;
        private bool _isVisible = true;
        private int _orderIndex;
        private int _columnOrder;
        private string _rowName;
        private string _error;
        private string _displayName;
        private bool _isRequired;
        private bool _isRequiredHandledByActivity;
        private string _editPlaceholder;
        private IDataSource _dataSource;
        private IWidget _widget;
        private BindingList<string> _redirectLIst;
        private string _toolTip;
        private string _placeholder;
        private bool _isPrincipal;
        private bool _supportsDynamicDataSourceQuery;

        /// <summary>
        /// Raises Changing before the store and Changed after it, and raises nothing when
        /// EqualityComparer&lt;T&gt;.Default finds the two values equal. The caller's member name
        /// becomes the event's property name.
        /// </summary>
        private void SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(value, field)) return;
            OnPropertyChanging(propertyName);
            field = value;
            OnPropertyChanged(propertyName);
        }

        public string ActivityPropertyName { get; set; }
        public Guid Id { get; private set; }

        public bool SupportsDynamicDataSourceQuery
        {
            get
            {
                return _supportsDynamicDataSourceQuery;
            }
            set
            {
                SetField(ref _supportsDynamicDataSourceQuery, value);
            }
        }

        public int OrderIndex
        {
            get => _orderIndex;
            set => SetField(ref _orderIndex, value);
        }

        public int ColumnOrder
        {
            get => _columnOrder;
            set => SetField(ref _columnOrder, value);
        }

        public string RowName
        {
            get => _rowName;
            set => SetField(ref _rowName, value);
        }

        public bool IsPrincipal
        {
            get => _isPrincipal;
            set => SetField(ref _isPrincipal, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetField(ref _isVisible, value);
        }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set => SetField(ref _isReadOnly, value);
        }

        public bool IsRequired
        {
            get => _isRequired;
            set => SetField(ref _isRequired, value);
        }

        public bool IsRequiredHandledByActivity
        {
            get => _isRequiredHandledByActivity;
            set => SetField(ref _isRequiredHandledByActivity, value);
        }

        public string Name { get; set; }
        public string DisplayName
        {
            // Falls back to Name while no display name is set, and setting null brings the
            // fallback back.
            get => _displayName ?? Name;
            set => SetField(ref _displayName, value);
        }

        private string _category;
        public string Category
        {
            get => _category;
            set => SetField(ref _category, value);
        }

        public string VariableNameHint { get; set; }


        public string EditPlaceholder
        {
            get => _editPlaceholder;
            set => SetField(ref _editPlaceholder, value);
        }

        public string Tooltip
        {
            get => _toolTip;
            set => SetField(ref _toolTip, value);
        }

        public string Placeholder
        {
            get => _placeholder;
            set => SetField(ref _placeholder, value);
        }

        public virtual Type PropertyType { get { return typeof(object); } }
        /// <summary>
        /// Strings are excluded even though they implement IEnumerable. For example,
        /// List&lt;int&gt; gives true, while string and int give false. The base class reports
        /// object, which is not IEnumerable, so only overriding subclasses can be collections.
        /// </summary>
        public bool IsCollection => PropertyType != typeof(string) && PropertyType.GetInterface("IEnumerable") != null;

        /// <summary>
        /// Check if the value is valid
        /// </summary>
        /// <param name="value">The value</param>
        /// <exception cref="ArgumentException">If the value is invalid</exception>
        protected virtual void CheckValue(object value)
        {
        }

        public object Value
        {
            get => _value;
            set
            {
                // Captured before any assignment so that the HasValue notification below fires
                // only on a real transition, for example from null to "x" but not from "x" to "y".
                bool hasValue = this.HasValue;
                // This path skips CheckValue and the HasValue check. OnValueChanged receives the
                // current value as both old and new, so its extender entry is removed and then
                // recorded again for this property.
                if (ReferenceEquals(value, AlwaysUpdate))
                {
                    OnPropertyChanging("Value");
                    OnValueChanged(_value, _value);
                    OnPropertyChanged("Value");
                    return;
                }

                CheckValue(value);
                // Uses object.Equals, so equal boxed values such as two boxed 5s count as
                // unchanged. AlwaysRaiseNotifyPropertyChanged forces the full sequence even then.
                if (Equals(value, _value) && !AlwaysRaiseNotifyPropertyChanged)
                {
                    return;
                }

                object oldValue = _value;
                OnPropertyChanging("Value");
                _value = value;
                OnValueChanged(oldValue, value);
                OnPropertyChanged("Value");
                if (hasValue != this.HasValue)
                    OnPropertyChanged("HasValue");
            }
        }

        /// <summary>
        /// Clears before setting, so when the old and new values map to the same target, the entry
        /// ends up pointing at this property rather than being removed.
        /// </summary>
        protected internal virtual void OnValueChanged(object oldValue, object newValue)
        {
            DesignPropertyValueExtender.ClearInformation(oldValue);
            DesignPropertyValueExtender.SetInformation(newValue, this);
        }

        /// <summary>
        /// The base rule is non-null; the generic subclass compares against default(T) instead.
        /// </summary>
        public virtual bool HasValue => _value != null;

        public TypeConverter Converter { get; set; }

        public string Error
        {
            get => _error;
            internal set => SetField(ref _error, value);
        }

        public virtual bool CanBeValidated => true;

        public IDataSource DataSource
        {
            get { return _dataSource; }
            set
            {
                SetField(ref _dataSource, value);
                // Assigning a data source while no widget exists installs a dropdown widget. An
                // existing widget is kept, and clearing the data source leaves the widget in
                // place.
                if (_dataSource != null && Widget == null)
                {
                    Widget = new DefaultWidget() { Type = "dropdown" };
                }
            }
        }

        public IWidget Widget
        {
            get { return _widget; }
            set { SetField(ref _widget, value); }
        }

        public BindingList<string> RedirectErrorsFrom
        {
            get { return _redirectLIst; }
            set { SetField(ref _redirectLIst, value); }
        }

        public bool? CanInferType { get; set; }

        public event PropertyChangingEventHandler PropertyChanging;
        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void AddValidator(IAsyncValidator validator)
        {
            // Compare-and-swap loop: concurrent adds retry against the latest list, so none is
            // lost. The static lambda receives the item as an argument instead of capturing it.
            ImmutableInterlocked.Update(
                ref _validators,
                static (list, item) => list.Add(item),
                validator);
        }

        public IReadOnlyList<IAsyncValidator> Validators => _validators;

        public bool AlwaysRaiseNotifyPropertyChanged { get; set; }

        public virtual bool SupportsExpressions => false;

        public virtual PropertyDirection Direction => PropertyDirection.None;

        /// <summary>
        /// Write-once: the first assignment, even false, fills the nullable backing field, and any
        /// later assignment throws. Reading before any assignment yields false.
        /// </summary>
        public bool IsNotMapped
        {
            get => _isNotMapped.GetValueOrDefault();
            set
            {
                if (this._isNotMapped != null)
                    throw new InvalidOperationException(StringHelper.SafeFormat(ViewModelResources.MemberOfDesignPropertyCanBeInitializedOnlyOnce, nameof(IsNotMapped), this.Name));
                _isNotMapped = value;
            }
        }
        private bool? _isNotMapped;

        internal bool IsBrowsable { get; set; }
        /// <summary>
        /// Adding zero is an atomic read of the counter. Rules trigger only while no suppression
        /// scope is open.
        /// </summary>
        internal bool IsTriggeringRules => Interlocked.Add(ref _stopTriggering, 0) == 0;
        private int _stopTriggering;

        internal bool HasActivityPropertyRequired { get; set; }

        private void SuppressTriggeringRules()
        {
            Interlocked.Increment(ref _stopTriggering);
        }

        private void RestoreTriggeringRules()
        {
            // Each restore must pair with an earlier suppress; a count that goes below zero
            // throws.
            if (Interlocked.Decrement(ref _stopTriggering) < 0)
            {
                throw new InvalidOperationException("stop triggering flag cannot store a negative value.");
            }
        }

        /// <summary>
        /// Scopes nest. With two scopes open, both must be disposed before IsTriggeringRules is
        /// true again. Disposing the returned object performs the restore.
        /// </summary>
        public IDisposable SuppressRulesScope()
        {
            SuppressTriggeringRules();
            return new Disposable(RestoreTriggeringRules);
        }

        /// <summary>
        /// The base always succeeds and hands back the raw Value; overrides may refuse.
        /// </summary>
        public virtual bool TryGetLiteralValue(out object value)
        {
            value = this.Value;
            return true;
        }

        public override string ToString()
        {
            return $"[DesignProperty {Name}]";
        }

        /// <summary>
        /// Lookup is by the type argument T, not by the runtime type of the stored object. A
        /// service registered through RegisterService&lt;IFoo&gt; is found only by
        /// GetService&lt;IFoo&gt;. A missing entry, or no registrations at all, yields default(T).
        /// </summary>
        public T GetService<T>()
        {
            lock (_servicesLock)
            {
                if (_services == null)
                {
                    return default(T);
                }

                return _services.TryGetValue(typeof(T), out var result) ? (T)result : default;
            }
        }

        public void RegisterService<T>(T service)
        {
            lock (_servicesLock)
            {
                if (_services == null)
                {
                    _services = new Dictionary<Type, object>();
                }

                // The indexer replaces any earlier registration under the same type argument.
                _services[typeof(T)] = service;
            }
        }

        public void AddMenuAction(MenuAction menuAction)
        {
            if (_menuActions == null)
            {
                _menuActions = new Dictionary<string, MenuAction>();
            }

            // Dictionary.Add throws ArgumentException when an action with the same Id is already
            // present.
            _menuActions.Add(menuAction.Id, menuAction);
        }

        public bool RemoveMenuAction(string id)
        {
            return _menuActions?.Remove(id) == true;
        }

        public void ClearMenuActions()
        {
            _menuActions?.Clear();
        }

        public IReadOnlyList<MenuAction> GetMenuActions()
        {
            // Returns a copied list, so later changes are not reflected. It returns null if no
            // action was ever added, and an empty list after ClearMenuActions.
            return _menuActions?.Values.ToList().AsReadOnly();
        }

        public Task InvokeMenuAction(string id) => InvokeMenuAction(id, null);

        /// <summary>
        /// Resolution tries the exact id first, then the first action whose DisplayName equals
        /// fallbackDisplayName. The public overload passes null, so only the id is tried. If
        /// nothing matches, ArgumentException is thrown naming id.
        /// </summary>
        internal async Task InvokeMenuAction(string id, string fallbackDisplayName)
        {
            MenuAction action = ResolveMenuAction();
            if (action == null)
            {
                throw new ArgumentException($"Menu action with id {id} doesn't exists", nameof(id));
            }

            // The handler receives the very action that was resolved.
            await action.Handler.Invoke(action);

            MenuAction ResolveMenuAction() =>
                GetMenuActionFromIdKey() is { } value ? value : GetMenuActionFromFallback();
            MenuAction GetMenuActionFromIdKey()
            {
                MenuAction result = null;
                this._menuActions?.TryGetValue(id, out result);
                return result;
            }
            MenuAction GetMenuActionFromFallback()
            {
                if (fallbackDisplayName is null)
                {
                    return null; //could not be found the action
                }
                return this._menuActions?.Values.FirstOrDefault(mnu=>mnu.DisplayName == fallbackDisplayName);
            }
            
        }
    }
}
