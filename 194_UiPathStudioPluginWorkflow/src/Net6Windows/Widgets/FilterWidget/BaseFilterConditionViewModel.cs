/*
 * Backs one filter condition in the filter widget. It offers the operator choices from a
 * DesignFilterCondition, builds an editor view model for the condition's value, and writes edits
 * back into the condition. The constructor loads the operators, matches the current operator,
 * builds the value editor and subscribes to its ValueChanged. Replacing the operator or the
 * operator list drops that subscription, rebuilds the editor, copies its value into the condition
 * and then raises PropertyChanged for ValueViewModel. Which editor is built depends on the
 * condition's ValueMode and ValueType, and an argument editor is kept across rebuilds.
 */
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.Metadata;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels;
using UiPath.Studio.Plugin.Workflow.Widgets.NetCoreWindows.ViewModels.CollectionDialog;
using UiPath.UI.Shared;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.FilterWidget
{
    public abstract class BaseFilterConditionViewModel : NotifyPropertyChangedImpl, IFilterConditionViewModel
    {
        protected DataSourceItem _selectedOperator;
        private ObservableCollection<DataSourceItem> _operatorsSource;
       
        protected readonly IWidgetViewModel _viewModel;
        protected readonly DesignFilterCondition _condition;
        protected readonly Type _filterType;

        protected readonly Func<IWidgetViewModel, PropertyWrapper, ItemViewModel> _itemViewModelFactory;
        protected readonly Func<IWidgetViewModel, ArgumentPropertyWrapper, ArgumentItemViewModel> _argumentItemViewModelFactory;

        public event EventHandler FilterConditionChanged;

        public abstract bool IsDynamic { get; }

        protected BaseFilterConditionViewModel(Type filterType, DesignFilterCondition condition, IWidgetViewModel viewModel, 
            Func<IWidgetViewModel, PropertyWrapper, ItemViewModel> itemViewModelFactory, 
            Func<IWidgetViewModel, ArgumentPropertyWrapper, ArgumentItemViewModel> argumentItemViewModelFactory)
        {
            _filterType = filterType;
            _condition = condition;
            _viewModel = viewModel;

            _itemViewModelFactory = itemViewModelFactory;
            _argumentItemViewModelFactory = argumentItemViewModelFactory;

            // The current operator is found by comparing each item's Value with the condition's
            // operator. It stays null when the condition has none or nothing matches. The field is
            // set directly, so the constructor neither writes the condition nor triggers a
            // rebuild.
            _operatorsSource = new ObservableCollection<DataSourceItem>(_condition.GetOperators().Items);
            _selectedOperator = _condition.Operator != null
                ? OperatorsSource.FirstOrDefault(conditionOperator => conditionOperator.Value?.Equals(_condition.Operator) ?? false)
                : null;
            // The editor must exist before subscribing, because registration attaches to the
            // current ValueViewModel and does nothing when it is null.
            UpdateValueViewModel();
            RegisterValueViewModelEvent();
        }

        #region Common

        public ObservableCollection<DataSourceItem> OperatorsSource
        {
            get => _operatorsSource;
            protected set
            {
                // A new operator list can change the value editor, so it is rebuilt only when the
                // list instance actually changes.
                if(SetIfChanged(value, ref _operatorsSource))
                    OnValueViewModelChanged();
            }
        }

        #endregion

        public bool HasCriteria => _condition.Criteria != null;

        #region SelectedOperator

        public DataSourceItem SelectedOperator
        {
            get => _selectedOperator;

            set
            {
                if (SetIfChanged(value, ref _selectedOperator))
                {
                    // The condition is updated before the rebuild so that the new editor reflects
                    // the chosen operator. Clearing the selection stores null.
                    _condition.Operator = _selectedOperator?.Value;
                    OnValueViewModelChanged();
                }
            }
        }

        #endregion

        #region ValueViewModel
        public ItemViewModel ValueViewModel { get; protected set; }

        public string Id => _condition.Id;

        protected void UpdateValueViewModel()
        {
            ItemViewModel valueViewModel = null;
            var typeVariant = GetTypeVariant();
            // With no type variant there is nothing to edit, so the editor is removed.
            if (typeVariant == null)
            {
                ValueViewModel = null;
                return;
            }
            var explicitWidget = GetExplicitWidgetType();
            var dataSource = GetValueDataSource();
            if (ArgumentHelper.IsArgumentType(_condition.ValueType))
            {
                // An existing argument editor is reused and only its type variant is swapped. Its
                // value and its ValueChanged subscription therefore survive the rebuild.
                if (ValueViewModel is ArgumentItemViewModel)
                {
                    ValueViewModel.TypeVariant = typeVariant;
                    return;
                }
                var propertyWrapper = new ArgumentPropertyWrapper(typeVariant, _condition.Value as Argument, ArgumentDirection.In, dataSource, explicitWidget);
                ValueViewModel = _argumentItemViewModelFactory(_viewModel, propertyWrapper);
                return;
            }
            // Only expression types get a plain value editor. Any other type variant leaves no
            // editor.
            if (!(typeVariant is IExpressionType expressionType))
            {
                ValueViewModel = null;
                return;
            }
            var wrapper = new PropertyWrapper(typeVariant, null, dataSource, explicitWidget);
            
            try
            {
                // A stored value whose runtime type differs from the expression type (a Nullable
                // is compared by its underlying type) is converted. For example, an int 5 with a
                // double expression type becomes 5.0.
                wrapper.Value = _condition.Value != null && !_condition.Value?.GetType().Equals(Nullable.GetUnderlyingType(expressionType.ExpressionType) ?? expressionType.ExpressionType) == true
                    ? Convert.ChangeType(_condition.Value, expressionType.ExpressionType)
                    : _condition.Value;
                
                // An empty enum value defaults to the data source's first item, but only when no
                // explicit widget was chosen.
                if(wrapper.Value is null)
                    wrapper.Value = typeVariant.IsEnum && explicitWidget is null && dataSource is not null ? dataSource.Items.FirstOrDefault()?.Value : wrapper.Value;
            }
            catch (Exception e)
            {
                // If conversion fails, the wrapper keeps its null value and the failure is only
                // traced. The finally block still builds the editor.
                System.Diagnostics.Trace.WriteLine($"Convert.ChangeType exception: {e.Message}");
            }
            finally
            {
                valueViewModel = _itemViewModelFactory(_viewModel, wrapper);
            }
            ValueViewModel = valueViewModel;
        }

        /// <summary>
        /// A missing editor clears the condition's value. Otherwise the editor's current value is
        /// awaited and stored.
        /// </summary>
        protected async Task UpdateConditionValue()
        {
            if (ValueViewModel == null)
                _condition.Value = null;
            else
                _condition.Value = await ValueViewModel.InnerPropertyViewModel.GetValue();
        }

        #endregion

        /// <summary>
        /// The handler is unhooked from the old editor before it is replaced, so the old editor
        /// stops writing into the condition. PropertyChanged fires only after the new value has
        /// been copied.
        /// </summary>
        protected async void OnValueViewModelChanged()
        {
            UnregisterValueViewModelEvent();
            UpdateValueViewModel();
            RegisterValueViewModelEvent();
            await UpdateConditionValue();
            OnPropertyChanged(nameof(ValueViewModel));
        }
        
        protected void RegisterValueViewModelEvent()
        {
            if (ValueViewModel == null)
                return;
            ValueViewModel.InnerPropertyViewModel.ValueChanged += ValueViewModelValueChanged;
        }

        protected void UnregisterValueViewModelEvent()
        {
            if (ValueViewModel == null)
                return;
            ValueViewModel.InnerPropertyViewModel.ValueChanged -= ValueViewModelValueChanged;
        }

        /// <summary>
        /// Every edit in the value editor is copied straight into the condition.
        /// FilterConditionChanged is not raised here.
        /// </summary>
        protected async void ValueViewModelValueChanged(object sender, EventArgs e) 
        {
            await UpdateConditionValue();
        }

        /// <summary>
        /// FilterConditionChanged is raised only by this method, so derived classes must call it
        /// themselves.
        /// </summary>
        protected virtual void OnFilterConditionChanged() 
        {
            FilterConditionChanged?.Invoke(this, EventArgs.Empty);
        }

        private ITypeVariant GetTypeVariant()
        {
            ITypeVariant typeVariant;
            // Value mode takes ValueType as it is. Enum mode uses the first generic argument of
            // the data source's runtime type, for example SomeEnum. MultiEnum uses the array of
            // that type, SomeEnum[]. Any other mode yields null, which means no editor is built.
            switch(_condition.ValueMode)
            {
                case FilterMode.Value:
                    typeVariant = _condition.ValueType == null ? null : TypeVariantFactory.CreateTypeVariant(_condition.ValueType);
                    break;
                case FilterMode.Enum:
                    typeVariant = _condition.GetValueDataSource() == null 
                        ? null 
                        : TypeVariantFactory.CreateTypeVariant(_condition.GetValueDataSource().GetType().GenericTypeArguments[0]);
                    break;
                case FilterMode.MultiEnum:
                    typeVariant = _condition.GetValueDataSource() == null 
                        ? null 
                        : TypeVariantFactory.CreateTypeVariant(_condition.GetValueDataSource().GetType().GenericTypeArguments[0].MakeArrayType());
                    break;
                default:
                    typeVariant = null;
                    break;
            }
            return typeVariant;
        }

        private IDataSource GetValueDataSource()
        {
            IDataSource dataSorce = null;
            // Only the enum modes supply a data source. In Value mode the editor gets none.
            if (_condition.ValueMode == FilterMode.Enum || _condition.ValueMode == FilterMode.MultiEnum)
            {
                dataSorce = _condition.GetValueDataSource();
            }
            return dataSorce;
        }

        private string GetExplicitWidgetType()
        {
            // MultiEnum asks for the "MultiSelect" widget. Every other mode returns null and lets
            // the default widget be used.
            if (_condition.ValueMode != FilterMode.MultiEnum)
                return null;
            return "MultiSelect";
        }
    }
}
