/*
 * Base item of a collection dialog. It holds the item's type variant, data source and widget type,
 * keeps a model item for editors to bind to, and owns an inner property view model created for
 * that model item. Setting ItemType or TypeVariant to a different value calls UpdateArgument,
 * which awaits the inner editor's current value and rebuilds the model item and then the inner
 * view model from it, so the edited value carries over to the new type. The protected constructor
 * leaves both objects to the derived class; the public one builds them at once.
 */
using System;
using System.Activities.DesignViewModels;
using System.Activities.Presentation.Model;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Platform.Contracts;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Widgets.NetCoreWindows.ViewModels.CollectionDialog;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels
{
    public class ItemViewModel : NotifyPropertyChangedImpl, IItemViewModel
    {
        /// <summary>
        /// Property name given to every inner property wrapper this class builds.
        /// </summary>
        protected static readonly string ArgumentName = "Argument";
        protected ITypeVariant _typeVariant;

        protected string _widgetType;
        protected IDataSource _dataSource;

        protected IWidgetViewModel _innerPropertyViewModel;
        protected readonly IWidgetViewModel _viewModel;
        private readonly IPlatformWrapper _platformWrapper;
        private readonly IWidgetControlFactory _widgetControlFactory;

        /// <summary>
        /// Used by derived argument items, which must then set ModelItemForBinding and call
        /// GenerateNewInnerPropertyViewModel themselves, in that order.
        /// </summary>
        protected ItemViewModel(IWidgetViewModel viewModel, IPlatformWrapper platformWrapper, IWidgetControlFactory widgetControlFactory, ArgumentPropertyWrapper argumentPropertyWrapper)
        {
            _typeVariant = argumentPropertyWrapper.TypeVariant;
            _viewModel = viewModel;
            _platformWrapper = platformWrapper;
            _widgetControlFactory = widgetControlFactory;
            _dataSource = argumentPropertyWrapper.DataSource;
            _widgetType = argumentPropertyWrapper.WidgetType;
        }

        public ItemViewModel(IWidgetViewModel viewModel, IPlatformWrapper platformWrapper, IWidgetControlFactory widgetControlFactory, PropertyWrapper propertyWrapper)
        {
            _viewModel = viewModel;
            _typeVariant = propertyWrapper.TypeVariant;
            _platformWrapper = platformWrapper;
            _dataSource = propertyWrapper.DataSource;
            _widgetType = propertyWrapper.WidgetType;
            _widgetControlFactory = widgetControlFactory;
            ModelItemForBinding = CreateModelItemForBinding(propertyWrapper.Value);
            GenerateNewInnerPropertyViewModel(propertyWrapper.Value);
        }

        /// <summary>
        /// This item adds no validation of its own.
        /// </summary>
        public bool IsValid => true;

        public Type ItemType
        {
            get => TypeVariantFactory.GetExpressionType(_typeVariant);
            set
            {
                // Assigns through TypeVariant so that an actual change also rebuilds the inner
                // editor.
                TypeVariant = TypeVariantFactory.CreateTypeVariant(_typeVariant, value);
            }
        }

        public ITypeVariant TypeVariant
        {
            get => _typeVariant;
            set
            {
                if (SetIfChanged(value, ref _typeVariant))
                {
                    UpdateArgument();
                }
            }
        }

        public ModelItem? ModelItemForBinding { get; set; }

        public IWidgetViewModel InnerPropertyViewModel
        {
            get => _innerPropertyViewModel;
            set => SetIfChanged(value, ref _innerPropertyViewModel);
        }

        protected virtual Type InnerPropertyType => ItemType;
        #pragma warning disable VSTHRD100 // Avoid async void methods
        /// <summary>
        /// Returns to the caller at the await, so the model item and inner view model are replaced
        /// later, after the setter that triggered this has already returned.
        /// </summary>
        protected virtual async void UpdateArgument()
        {
            var currentValue = await InnerPropertyViewModel.GetValue();
            // The model item is rebuilt first because GenerateNewInnerPropertyViewModel passes it
            // to the new inner view model.
            ModelItemForBinding = CreateModelItemForBinding(currentValue);
            GenerateNewInnerPropertyViewModel(currentValue);
        }
        #pragma warning restore VSTHRD100 // Avoid async void methods

        protected virtual ModelItem? CreateModelItemForBinding(object? value = null)
        {
            // With no value, an empty model item is generated from ItemType alone.
            return value != null ? ViewModelHelper.GenerateModelItem(_viewModel, value) : ViewModelHelper.GenerateModelItem(_viewModel, ItemType);
        }

        protected void GenerateNewInnerPropertyViewModel(object? value)
        {
            // Wraps the value under the fixed name with the current type variant, data source and
            // widget type; ModelItemForBinding must already be set, since it is passed on with a
            // non-null assertion.
            var innerPropertyViewModelWrapper = new PropertyWrapper(TypeVariant, value, ArgumentName, _dataSource, _widgetType);
            InnerPropertyViewModel = ViewModelHelper.CreatePropertyViewModelFromInnerProperty(innerPropertyViewModelWrapper, ModelItemForBinding!, _viewModel.DesignerViewModel, _viewModel.ExpressionLanguage, _platformWrapper, _widgetControlFactory);
        }
    }
}
