/*
 * Collection view model whose rows are InArgument expressions shown through ArgumentItemViewModel.
 * Add creates a row for a new, empty In argument of the collection type, falling back to a
 * string-typed variant. SaveToResults turns each row back into an InArgument: it reads the value
 * bound under the "Argument" model property, or creates an empty argument of the row's item type.
 */
using System;
using System.Activities;
using System.Collections;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Widgets.NetCoreWindows.ViewModels.CollectionDialog;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.CollectionWidget
{
    public abstract class ExpressionCollectionViewModel : CollectionViewModel<ArgumentItemViewModel>
    {
        protected readonly Func<IWidgetViewModel, ArgumentPropertyWrapper, ArgumentItemViewModel> _argumentItemViewModelFactory;
        /// <summary>
        /// Name of the model property on each row that holds its argument; SaveToResults reads it.
        /// </summary>
        protected static readonly string ArgumentName = "Argument";


        protected ExpressionCollectionViewModel(Type collectionType, Type defaultItemType, IWidgetViewModel modernPropertyViewModel, Func<IWidgetViewModel, ArgumentPropertyWrapper, ArgumentItemViewModel> argumentItemViewModelFactory) : base(collectionType, defaultItemType, modernPropertyViewModel) =>
            _argumentItemViewModelFactory = argumentItemViewModelFactory;

        public override void Add()
        {
            var argumentType = TypeVariantFactory.CreateTypeVariant(_collectionType);

            // When the variant carries no expression type, string is used so that the new row
            // still gets a typed argument.
            if (TypeVariantFactory.GetExpressionType(argumentType) is null)
                argumentType = TypeVariantFactory.CreateTypeVariant(argumentType, typeof(string));

            
            // A new row starts with no existing argument, and its direction is always In.
            var argumentPropertyWrapper = new ArgumentPropertyWrapper(argumentType, null, ArgumentDirection.In, null, null);
            Items.Add(_argumentItemViewModelFactory(_modernPropertyViewModel, argumentPropertyWrapper));
        }

        protected override void SaveToResults(ref IList results)
        {
            foreach (var item in Items)
            {
                // Applies when the row has a bound model item whose Argument value is an
                // InArgument; otherwise the else branch runs.
                if (item.ModelItemForBinding?.Properties[ArgumentName]?.ComputedValue is InArgument inArgument)
                {
                    results.Add(inArgument);
                }
                else
                {
                    // Rows without a bound argument still add an empty In argument of the row's
                    // ItemType, so the saved list has one entry per row.
                    results.Add(Argument.Create(item.ItemType, ArgumentDirection.In));
                }
            }
        }
    }
}
