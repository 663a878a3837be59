/*
 * Shared state and commands for a collection-editing dialog. It keeps the collection item type, a
 * default item type and the property view model being edited. It exposes an observable Items list
 * plus Save and Remove commands bound to abstract members. The display properties read the
 * property's name, type, description and owning activity from that property view model. Subclasses
 * fill Items in Initialize, append rows in Add, and raise RequestClose once saving is done.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Shared.Events;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Workflow.Shared.Presentation;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.CollectionWidget
{
    public abstract class CollectionViewModelBase<T> : NotifyPropertyChangedImpl, ICollectionViewModel
    {
        protected readonly System.Type _collectionType;
        protected readonly System.Type _defaultItemType;

        protected readonly IWidgetViewModel _modernPropertyViewModel;

        /// <summary>
        /// The dialog edits only this list; nothing reaches the property until Save runs.
        /// </summary>
        public ObservableCollection<T> Items { get; private set; }
        public TaskCommand SaveCommand { get; private set; }
        public Command<T> RemoveItemCommand { get; private set; }

        protected CollectionViewModelBase(System.Type collectionType, System.Type defaultItemType, IWidgetViewModel modernPropertyViewModel)
        {
            _collectionType = collectionType;
            _defaultItemType = defaultItemType;

            _modernPropertyViewModel = modernPropertyViewModel;

            Items = new ObservableCollection<T>();
            // Removal is always enabled.
            RemoveItemCommand = new Command<T>(RemoveItem, _ => true);
            // Whether Save is enabled comes from CanExecuteSave, which returns true unless a
            // subclass overrides it.
            SaveCommand = new TaskCommand(Save, CanExecuteSave);
        }

        /// <summary>
        /// Null when the property view model has no ModelItem.
        /// </summary>
        public string ActivityDisplayName => _modernPropertyViewModel.ModelItem?.GetDisplayName();

        /// <summary>
        /// The property view model must also implement IPropertyViewModel, otherwise the cast
        /// throws.
        /// </summary>
        public string PropertyDisplayName => $"{((IPropertyViewModel)_modernPropertyViewModel).DisplayName} ({_modernPropertyViewModel.OriginalType.FriendlyName()})";

        /// <summary>
        /// Both parts must be non-empty, so a property with no owning ModelItem hides the header.
        /// </summary>
        public bool IsPropertyDisplayNameAvailable => !string.IsNullOrEmpty(ActivityDisplayName) && !string.IsNullOrEmpty(PropertyDisplayName);

        public string PropertyDescription => ((IPropertyViewModel)_modernPropertyViewModel).Description;

        public bool IsPropertyDescriptionAvailable => !string.IsNullOrEmpty(PropertyDescription);
        /// <summary>
        /// Null when the ModelItem or its Root is missing.
        /// </summary>
        public EditingContext Context => _modernPropertyViewModel.ModelItem?.Root?.GetEditingContext();

        /// <summary>
        /// Both flags are false unless a subclass overrides them.
        /// </summary>
        public virtual bool IsExpression { get; }
        public virtual bool IsTypeBrowserVisible { get; }

        public bool IsEmpty()
        {
            return !Items.Any();
        }

        public virtual Task<bool> CanExecuteSave() => Task.FromResult(true);

        public abstract void Add();
        public abstract Task Save();
        public abstract Task Initialize();

        protected abstract void RemoveItem(T collectionItem);

        /// <summary>
        /// Called by Save after the value is written; the window listens to RequestClose and closes
        /// itself.
        /// </summary>
        protected void RaiseRequestClose()
        {
            RequestClose?.SafeInvoke(this);
        }

        public event EventHandler RequestClose;
    }
}
