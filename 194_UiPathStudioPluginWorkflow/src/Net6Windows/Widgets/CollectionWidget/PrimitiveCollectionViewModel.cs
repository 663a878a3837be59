/*
 * Edits a collection of plain values as a list of text items, one PrimitiveItemViewModel per
 * element, each validated against the collection type. Initialize turns each existing element into
 * its ToString text. SaveToResults adds only the items whose text converts, and saving is allowed
 * only while every item is valid.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.CollectionWidget
{
    internal sealed class PrimitiveCollectionViewModel : CollectionViewModel<PrimitiveItemViewModel>
    {
        /// <summary>
        /// The collection type is passed as both the collection type and the default item type.
        /// </summary>
        public PrimitiveCollectionViewModel(Type collectionType, IWidgetViewModel modernPropertyViewModel)
            : base(collectionType, collectionType, modernPropertyViewModel)
        {
        }

        public override async Task Initialize()
        {
            if (await _modernPropertyViewModel.GetValue() is IEnumerable values)
            {
                foreach (var value in values)
                {
                    // A null element becomes a null text, the same as a newly added empty item.
                    AddItem(value?.ToString());
                }
            }
        }

        public override bool IsExpression => false;

        public override bool IsTypeBrowserVisible => false;

        public override void Add()
        {
            AddItem();
        }

        public override Task<bool> CanExecuteSave()
        {
            // True when no item is invalid, so an empty list can be saved.
            return Task.FromResult(!Items.Any(item => !item.IsValid));
        }

        protected override void SaveToResults(ref IList results)
        {
            foreach (var item in Items)
            {
                // Items that fail to convert are skipped rather than stopping the save.
                if (item.TryConvertItemValue(out object itemValue))
                {
                    results.Add(itemValue);
                }
            }
        }

        private void AddItem(string itemValue = null)
        {
            var primitiveCollectionItemViewModel = new PrimitiveItemViewModel(_collectionType, itemValue);
            Items.Add(primitiveCollectionItemViewModel);
            // Any later change in the item's errors makes the save command re-query.
            primitiveCollectionItemViewModel.ErrorsChanged += (s, e) =>
            {
                SaveCommand.RaiseCanExecuteChanged();
            };
            // The handler above is attached only after construction, so an item that starts
            // invalid must disable saving here.
            if (!primitiveCollectionItemViewModel.IsValid)
            {
                SaveCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
