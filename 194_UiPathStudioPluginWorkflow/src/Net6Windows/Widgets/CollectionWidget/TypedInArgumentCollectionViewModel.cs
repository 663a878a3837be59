/*
 * Variant of the expression collection editor that loads existing elements directly. Each element
 * of the current value becomes an item that wraps that element as an Argument, with a type variant
 * built from the collection type.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Widgets.NetCoreWindows.ViewModels.CollectionDialog;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.CollectionWidget
{
    public sealed class TypedInArgumentCollectionViewModel : ExpressionCollectionViewModel
    {
        /// <summary>
        /// The new keyword hides the base class's Factory delegate type with one that returns this
        /// class; the item factory is passed only to the constructor.
        /// </summary>
        public new delegate TypedInArgumentCollectionViewModel Factory(Type collectionType, Type defaultItemType, IWidgetViewModel modernPropertyViewModel);

        public TypedInArgumentCollectionViewModel(Type collectionType, Type defaultItemType, IWidgetViewModel modernPropertyViewModel, Func<IWidgetViewModel, ArgumentPropertyWrapper, ArgumentItemViewModel> argumentItemViewModelFactory) : base(collectionType, defaultItemType, modernPropertyViewModel, argumentItemViewModelFactory)
        {
        }

        public override async Task Initialize()
        {
            // A null or non-enumerable value leaves the list empty.
            if (await _modernPropertyViewModel.GetValue() is IEnumerable values)
            {
                foreach (var value in values)
                {
                    // Elements that are not Arguments are wrapped as null; the type variant comes
                    // from the collection type, not the default item type.
                    var item = new ArgumentPropertyWrapper(TypeVariantFactory.CreateTypeVariant(_collectionType), value as System.Activities.Argument);
                    Items.Add(_argumentItemViewModelFactory(_modernPropertyViewModel, item));
                }
            }
        }

        public override bool IsExpression => true;

        public override bool IsTypeBrowserVisible => false;
    }
}
