/*
 * Adds the save step shared by the collection dialogs. Save creates an empty List of the
 * collection item type and lets the subclass fill it through SaveToResults. It then writes the
 * list to the property and raises RequestClose, which closes the window.
 */
using System.Activities;
using System.Collections;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Presentation;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.CollectionWidget
{
    public abstract class CollectionViewModel<T> : CollectionViewModelBase<T>
    {
        protected abstract void SaveToResults(ref IList results);

        protected CollectionViewModel(System.Type collectionType, System.Type defaultItemType, IWidgetViewModel modernPropertyViewModel) : base(collectionType, defaultItemType, modernPropertyViewModel)
        {
        }

        public override async Task Save()
        {
            // For example, a collection type of InArgument<int> gives a new List<InArgument<int>>.
            if (System.Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(_collectionType)) is not IList results)
                return;

            SaveToResults(ref results);

            // RequestClose is raised only after SetValue completes; an exception here leaves the
            // dialog open.
            await _modernPropertyViewModel.SetValue(results, false, true);

            RaiseRequestClose();
        }

        /// <summary>
        /// Removal only changes Items, and the property itself changes only on Save.
        /// </summary>
        protected override void RemoveItem(T collectionItem) => Items.Remove(collectionItem);
    }

}
