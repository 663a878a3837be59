/*
 * Backs one argument entry in a dialog widget. It keeps the argument's direction and type variant,
 * wraps the current argument in a bindable model item, and builds an inner property view model
 * that edits the argument's expression. When Direction changes, or the type variant changes
 * through the base class, it reads the inner editor's current value. It then rebuilds an argument
 * of the new shape around the same expression text and replaces both the model item and the inner
 * view model.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Runtime.CompilerServices;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Widgets.NetCoreWindows.ViewModels.CollectionDialog;
using UiPath.Studio.Platform.Contracts;
using UiPath.Studio.Workflow.Shared;
using UiPath.Studio.Workflow.Shared.Presentation;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels
{
    public sealed class ArgumentItemViewModel : ItemViewModel, IArgumentItemViewModel, IDisableEditorDecorator
    {
        private ArgumentDirection _direction;

        public ArgumentItemViewModel(IWidgetViewModel viewModel, IPlatformWrapper platformWrapper, IWidgetControlFactory widgetControlFactory, ArgumentPropertyWrapper argumentPropertyWrapper) : base(viewModel, platformWrapper, widgetControlFactory, argumentPropertyWrapper)
        {
            // Direction must be set before the model item is built, because
            // CreateModelItemForBinding reads it when no argument is supplied; the model item in
            // turn must exist before the inner view model, which is created against it.
            _direction = argumentPropertyWrapper.ArgumentDirection;
            ModelItemForBinding = CreateModelItemForBinding(argumentPropertyWrapper.Argument);
            GenerateNewInnerPropertyViewModel(argumentPropertyWrapper.Argument);
        }

        public bool UseExpressionLocation => Direction != ArgumentDirection.In;

        public ArgumentDirection Direction
        {
            get => _direction;
            set
            {
                if (SetIfChanged(value, ref _direction))
                {
                    UpdateArgumentInternal(true);
                    // UseExpressionLocation is computed from Direction, so its bindings are
                    // notified here by hand.
                    OnPropertyChanged(nameof(UseExpressionLocation));
                }
            }
        }

        /// <summary>
        /// Without an item type, this falls back to the type variant's original type.
        /// </summary>
        protected override Type InnerPropertyType => ItemType != null ? ArgumentHelper.GetArgumentType(_direction, ItemType) : TypeVariant.OriginalType;

        protected override void UpdateArgument()
        {
            UpdateArgumentInternal();
        }

        private async void UpdateArgumentInternal(bool updateTypeVariant = false)
        {
            var value = await InnerPropertyViewModel.GetValue() as Argument;
            var innerExpression = ArgumentHelper.GetExpressionText(value?.Expression, InnerPropertyViewModel.TypeVariant);
            // The item type comes from ItemType first, then from the current argument's runtime
            // type, and finally defaults to object.
            var argumentItemType = ItemType ?? value?.GetType().GetUnderlyingTypeFromGenericTypeOrDefault() ?? typeof(object);
            var argumentType = ArgumentHelper.GetArgumentType(Direction, argumentItemType);
            // An empty inner editor gives no expression text, so no argument is built and the
            // model item below is generated fresh from the item type and direction.
            var argument = innerExpression == null
                ? null
                : ViewModelHelper.CreateValueOrReference(_viewModel.ExpressionLanguage, argumentItemType, argumentType, innerExpression, _viewModel.ModelItem.GetCurrentValue() as Activity) as Argument;
            if (updateTypeVariant)
            {
                // Writes the field directly rather than through TypeVariant, whose setter would
                // call UpdateArgument and start a second rebuild; no property change is raised for
                // it.
                _typeVariant = TypeVariantFactory.CreateTypeVariant(argumentType);
            }
            
            ModelItemForBinding = CreateModelItemForBinding(argument);
            GenerateNewInnerPropertyViewModel(argument);
        }

        protected override ModelItem CreateModelItemForBinding(object argument = null)
        {
            if (argument != null)
            {
                return ViewModelHelper.GenerateModelItem(_viewModel, argument);

            }

            return ItemType != null ? ViewModelHelper.GenerateModelItem(_viewModel, ItemType, Direction) : ViewModelHelper.GenerateModelItem(_viewModel, Direction);
        }
    }
}
