/*
 * View model for a collection whose items are InArgument values edited as expressions. Initialize
 * reads the property's current value and wraps each InArgument<T> item in an
 * ArgumentPropertyWrapper. It then turns that wrapper into a row through the factory handed to the
 * base class; adding rows and saving are inherited from ExpressionCollectionViewModel.
 */
using System;
using System.Activities;
using System.Collections;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Widgets.NetCoreWindows.ViewModels.CollectionDialog;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.CollectionWidget
{
    public sealed class CollectionOfInArgumentViewModel : ExpressionCollectionViewModel
    {
        public delegate CollectionOfInArgumentViewModel Factory(Type collectionType, Type defaultItemType, IWidgetViewModel modernPropertyViewModel);

        public CollectionOfInArgumentViewModel(Type collectionType, Type defaultItemType, IWidgetViewModel modernPropertyViewModel, Func<IWidgetViewModel, ArgumentPropertyWrapper, ArgumentItemViewModel> argumentItemViewModelFactory)
            : base(collectionType, defaultItemType, modernPropertyViewModel, argumentItemViewModelFactory)
        {

        }

        public override async Task Initialize()
        {
            // When the current value is not enumerable, for example null, Items is left as it is.
            if ((await _modernPropertyViewModel.GetValue()) is IEnumerable items)
            {
                foreach (var item in items)
                {
                    var itemType = item.GetType();

                    // Only closed InArgument<T> items become rows. Non-generic InArgument values
                    // and other objects are skipped, so a later Save drops them from the property.
                    if (itemType.IsGenericType && itemType.GetGenericTypeDefinition() == typeof(InArgument<>))
                    {
                        // The type variant comes from the item's own runtime type, so each row
                        // keeps its own T rather than the collection's default.
                        var argumentPropertyWrapper = new ArgumentPropertyWrapper(TypeVariantFactory.CreateTypeVariant(itemType), item as Argument, ArgumentDirection.In, null, null);
                        Items.Add(_argumentItemViewModelFactory(_modernPropertyViewModel, argumentPropertyWrapper));
                    }
                }
            }
        }

        /// <summary>
        /// Always true, so rows are edited as expressions and the type browser is shown.
        /// </summary>
        public override bool IsExpression { get => true; }

        public override bool IsTypeBrowserVisible => true;
    }
}
