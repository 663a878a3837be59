using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.Shared.ViewModels
{
    /// <summary>
    /// A list of items edited one at a time: selecting an item puts a copy of it in the editor,
    /// <see cref="StartAdd"/> puts a new item there, and the add command writes the editor back
    /// (to the selected item, or as a new one). The remove command drops the selected item.
    /// </summary>
    public abstract class ItemsManager<T> : NotifyPropertyChangedImpl
        where T : class, INotifyPropertyChanged, IDataErrorInfo, ICopyFrom<T>
    {
        protected readonly ICommandFactory _commandFactory;
        private T _selectedItem;
        private T _editorItem;
        private bool _isAdding;
        private Command _addCommand;
        private Command _removeCommand;

        protected ItemsManager(ICommandFactory commandFactory)
        {
            _commandFactory = commandFactory;
        }

        /// <summary>Raised when a property of a listed item or of the editor's item changes.</summary>
        public event PropertyChangedEventHandler OnItemPropertyChanged;

        public ObservableCollection<T> Items { get; } = new ObservableCollection<T>();

        public T SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (SetIfChanged(value, ref _selectedItem))
                {
                    _isAdding = false;
                    EditorItem = value == null ? null : CopyOf(value);
                    RefreshCommands();
                }
            }
        }

        public T EditorItem
        {
            get => _editorItem;
            private set
            {
                var old = _editorItem;
                if (SetIfChanged(value, ref _editorItem))
                {
                    if (old != null) old.PropertyChanged -= Item_PropertyChanged;
                    if (value != null) value.PropertyChanged += Item_PropertyChanged;
                }
            }
        }

        public Command AddCommand => _addCommand ?? (_addCommand = _commandFactory.CreateCommand(Add, AddCanExecute));

        public Command RemoveCommand => _removeCommand ?? (_removeCommand = _commandFactory.CreateCommand(Remove, RemoveCanExecute));

        protected abstract T CreateNewItem();

        /// <summary>Lists one item per model, filled by <paramref name="fill"/>, and selects the first.</summary>
        public void Init<TModel>(IEnumerable<TModel> models, System.Action<TModel, T> fill)
        {
            foreach (var item in Items)
            {
                item.PropertyChanged -= Item_PropertyChanged;
            }

            Items.Clear();
            foreach (var model in models)
            {
                var item = CreateNewItem();
                fill(model, item);
                item.PropertyChanged += Item_PropertyChanged;
                Items.Add(item);
            }

            SelectedItem = Items.FirstOrDefault();
        }

        /// <summary>Clears the selection and puts a new item in the editor.</summary>
        public void StartAdd()
        {
            SelectedItem = null;
            _isAdding = true;
            EditorItem = CreateNewItem();
            RefreshCommands();
        }

        /// <summary>The first listed item with an error, and that error; both null when none has one.</summary>
        public (T item, string error) GetFirstError()
        {
            var invalid = Items.FirstOrDefault(i => !string.IsNullOrEmpty(i.Error));
            return (invalid, invalid?.Error);
        }

        protected virtual bool AddCanExecute() => EditorItem != null && string.IsNullOrEmpty(EditorItem.Error);

        protected virtual bool RemoveCanExecute() => SelectedItem != null;

        private void Add()
        {
            if (_isAdding)
            {
                var item = CopyOf(EditorItem);
                item.PropertyChanged += Item_PropertyChanged;
                Items.Add(item);
                SelectedItem = item;
            }
            else if (SelectedItem != null)
            {
                SelectedItem.CopyFrom(EditorItem);
            }
        }

        private void Remove()
        {
            var item = SelectedItem;
            item.PropertyChanged -= Item_PropertyChanged;
            Items.Remove(item);
            SelectedItem = Items.FirstOrDefault();
            OnPropertyChanged(nameof(Items));
        }

        private T CopyOf(T item)
        {
            var copy = CreateNewItem();
            copy.CopyFrom(item);
            return copy;
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshCommands();
            OnItemPropertyChanged?.Invoke(sender, e);
        }

        private void RefreshCommands()
        {
            _addCommand?.RaiseCanExecuteChanged();
            _removeCommand?.RaiseCanExecuteChanged();
        }
    }
}
