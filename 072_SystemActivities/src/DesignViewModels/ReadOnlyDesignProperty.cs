using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Activities.ViewModels;
using System.Activities.ViewModels.Interfaces;

namespace System.Activities.DesignViewModels
{
    /// <summary>
    /// The ViewModel for a Property which was defined in the designer to be visible to the user. This ViewModel is readonly and serves to facilitate display design options.
    /// It extends INotifyPropertyChanged to notify dependee components of important property value changes, such as the expression type.
    /// </summary>
    /// <remarks>
    /// DesignProperty doesn't malipulate design loader or event listener. It relies that when a call lands in, these actions are already in scope.
    /// </remarks>
    public class ReadOnlyDesignProperty : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Every member reads through to this wrapped property, so the view stays current without
        /// copying state.
        /// </summary>
        private readonly DesignProperty _property;
        private PropertyChangedEventHandler? m_PropertyChanged;
        private readonly object m_eventLock = new();

        public ReadOnlyDesignProperty(DesignProperty property)
        {
            _property = property ?? throw new ArgumentNullException(nameof(property));
        }

        internal DesignProperty Property => _property;

        public string ActivityPropertyName => _property.ActivityPropertyName;

        /// <summary>
        /// Changes on the wrapped property are raised again with this view as sender and the same
        /// property name.
        /// </summary>
        private void Property_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler? PropertyChanged
        {
            add
            {
                if (value is null)
                    return;
                // The lock keeps the check for a first subscriber and the add as one step, so two
                // concurrent first subscribers cannot hook the wrapped property twice.
                lock (m_eventLock)
                {
                    // The wrapped property is subscribed only while this view has at least one
                    // listener, so an unobserved view holds no handler on it.
                    if (m_PropertyChanged is null || m_PropertyChanged.GetInvocationList().Length == 0)
                    {
                        _property.PropertyChanged += Property_PropertyChanged;
                    }
                    m_PropertyChanged += value;
                }
            }
            remove
            {
                if (value is null)
                    return;
                lock (m_eventLock)
                {
                    // The handler is removed first, so the emptiness check below sees the
                    // remaining listeners.
                    m_PropertyChanged -= value;
                    // When the last listener leaves, the wrapped property is unhooked so it no
                    // longer keeps this view reachable through its event.
                    if (m_PropertyChanged is null || m_PropertyChanged.GetInvocationList().Length == 0)
                    {
                        _property.PropertyChanged -= Property_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the delegate field once, so a listener removed on another thread cannot cause a
        /// null call between the check and the invoke.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            m_PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public int OrderIndex => _property.OrderIndex;

        public int ColumnOrder => _property.ColumnOrder;

        public string RowName => _property.RowName;

        public Guid Id => _property.Id;

        public bool IsPrincipal => _property.IsPrincipal;

        public string Name => _property.Name;

        public Type Type => _property.PropertyType;

        public bool IsCollection => _property.IsCollection;

        public object? Value => _property.Value;

        /// <summary>
        /// Type converter for this property type.
        /// </summary>
        public TypeConverter Converter => _property.Converter;
        public bool SupportsExpressions => _property.SupportsExpressions;

        public PropertyDirection Direction => _property.Direction;

        public string? DisplayName => _property.DisplayName;

        public string? Category => _property.Category;

        public string? EditPlaceholder => _property.EditPlaceholder;

        public string? Tooltip => _property.Tooltip;

        public string? Placeholder => _property.Placeholder;

        public bool IsVisible => _property.IsVisible;

        public bool IsBrowsable => _property.IsBrowsable;

        public bool IsReadOnly => _property.IsReadOnly;

        public bool IsRequired => _property.IsRequired;

        public bool IsRequiredHandledByActivity => _property.IsRequiredHandledByActivity;

        public bool SupportsDynamicDataSourceQuery => _property.SupportsDynamicDataSourceQuery;

        /// <summary>
        /// Gets error if currently set.
        /// </summary>
        public string? Error => _property.Error;

        public BindingList<string> RedirectErrorsFrom => _property.RedirectErrorsFrom;

        /// <summary>
        /// Gets the data source for property.
        /// </summary>
        public IDataSource? DataSource => _property.DataSource;

        public IWidget? Widget => _property.Widget;

        public bool? CanInferType => _property.CanInferType;

        /// <summary>
        /// Determines whether to always raise NotifyPropertyChange for overriden Value property.
        /// </summary>
        public bool AlwaysRaiseNotifyPropertyChanged => _property.AlwaysRaiseNotifyPropertyChanged;

        /// <summary>
        /// Each read calls the wrapped property again rather than returning a cached list.
        /// </summary>
        public IReadOnlyList<MenuAction> MenuActions => _property.GetMenuActions();

        internal bool HasRequiredArgument => _property.HasActivityPropertyRequired;

        /// <summary>
        /// Returns the Variable Name hint for this property.
        /// </summary>
        public string VariableNameHint => _property.VariableNameHint;

        public virtual bool TryGetLiteralValue(out object? value) => _property.TryGetLiteralValue(out value);

        /// <summary>
        /// Gets the service of the specified type.
        /// </summary>
        /// <typeparam name="T">The type of service object to get.</typeparam>
        /// <returns>A service object of type T, or null if there is no service object of type T.</returns>
        public T? GetService<T>() => _property.GetService<T>();

        public Task InvokeMenuAction(string id) => _property.InvokeMenuAction(id);

        internal Task InvokeMenuAction(string id, string fallbackDisplayName) =>  _property.InvokeMenuAction(id, fallbackDisplayName);

        public override string ToString() => $"ReadOnlyDesignProperty [{Name}]";

        /// <summary>
        /// Only suppresses finalization; event subscriptions on the wrapped property are released
        /// only by removing the last listener.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
