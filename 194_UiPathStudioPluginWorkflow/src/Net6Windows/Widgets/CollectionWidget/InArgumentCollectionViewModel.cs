/*
 * View model for a collection editor of expression items that fills its list with the
 * InArgument<T> values read from the bound property. The constructor starts loading without
 * awaiting it, so Items can still be empty right after construction and fills once the property
 * value has arrived. Each value whose runtime type is a closed InArgument<> is wrapped in an
 * ArgumentPropertyWrapper and an ArgumentItemViewModel that shares the base's property view model,
 * platform wrapper and control factory.
 */
using System;
using System.Activities;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Shared.Threading;
using UiPath.Studio.Plugin.Workflow.Widgets.NetCoreWindows.Common;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Enums;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.Types;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets;
using UiPath.Studio.Plugin.Workflow.Widgets.NetCoreWindows.ViewModels.CollectionDialog;
using UiPath.Studio.Platform.Contracts;
using UiPath.Studio.Plugin.Workflow.Presentation;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.CollectionWidget
{
    sealed class InArgumentCollectionViewModel : ExpressionCollectionViewModel
    {
        public InArgumentCollectionViewModel(Type collectionType, Type defaultItemType, IWidgetViewModel modernPropertyViewModel, IPlatformWrapper platformWrapper, IWidgetControlFactory widgetControlFactory)
            : base(collectionType, defaultItemType, modernPropertyViewModel, platformWrapper, widgetControlFactory)
        {
            // The constructor returns before Initialize finishes, so callers must not expect Items
            // to be filled yet.
            UiPath.Shared.Threading.TaskExtensions.DoNotAwait(Initialize());
        }

        private async Task Initialize()
        {
            // A null value, or one that is not enumerable, adds no items.
            if (await _modernPropertyViewModel.GetValue() is IEnumerable values)
            {
                foreach (object value in values)
                {
                    var valueType = value.GetType();

                    // Values of any other type, such as OutArgument<T> or plain expressions, are
                    // skipped without notice.
                    if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(InArgument<>))
                    {
                        // The type variant is built from the concrete closed type, for example
                        // InArgument<string>, so each item keeps its own argument type.
                        var propertyDescriptor = new ArgumentPropertyWrapper(TypeVariantFactory.CreateTypeVariant(valueType), value as Argument);

                        var itemViewModel = new ArgumentItemViewModel(_modernPropertyViewModel, _platformWrapper, _widgetControlFactory, propertyDescriptor);
                        Items.Add(itemViewModel);
                    }
                }
            }
        }

        public override bool IsExpression => true;

        public override bool IsTypeBrowserVisible => true;
    }
}
