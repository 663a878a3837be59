/*
 * Searchable combo box for picking an object type. It keeps three values in step: the bindable
 * SelectedItemType string, SelectedItem and the typed Text. On Loaded it flattens ItemsSource into
 * a list in which each group header is followed by that group's types. FilteredItems is that list
 * narrowed by Text. Setting SelectedItemType looks the type up and sets SelectedItem and Text.
 * Typing Text writes back into SelectedItemType, either the raw text or the Type of the matched
 * item. Plain properties report changes through PropertyChanged so XAML bindings refresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Extensions;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.ViewModels;

namespace UiPath.Studio.ObjectBrowser.Views
{
    public partial class ObjectTypeComboboxControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource",
            typeof(List<ObjectTypeViewModel>),
            typeof(ObjectTypeComboboxControl));       

        /// <summary>
        /// Every change re-resolves SelectedItem and Text from the full list of available items.
        /// </summary>
        public static readonly DependencyProperty SelectedItemTypeProperty = DependencyProperty.Register(
            "SelectedItemType",
            typeof(string),
            typeof(ObjectTypeComboboxControl),
            new PropertyMetadata(OnSelectedItemTypeChanged));

        /// <summary>
        /// The default label is a localized resource string, read once when the property is
        /// registered.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
           "Label",
           typeof(string),
           typeof(ObjectTypeComboboxControl),
           new PropertyMetadata(LocalizationResources.Resources.UIElementType));

        private string _text;
        private ObjectTypeViewModel _selectedItem;
        /// <summary>
        /// Starts at Normal. It is a plain property whose setter raises PropertyChanged.
        /// </summary>
        private FontWeight _labelFontWeight = FontWeights.Normal;

        public List<ObjectTypeViewModel> ItemsSource
        {
            get { return (List<ObjectTypeViewModel>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Holds both ObjectTypeGroup headers and ObjectTypeViewModel entries. It is empty until
        /// Loaded fills it.
        /// </summary>
        private ObservableCollection<object> _availableItems { get; } = new ObservableCollection<object>();

        public string SelectedItemType
        {
            get { return (string)GetValue(SelectedItemTypeProperty); }
            set { SetValue(SelectedItemTypeProperty, value); }
        }

        public string Label
        {
            get { return (string) GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public ObjectTypeViewModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }

            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }

            set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged(nameof(Text));
                    // FilteredItems is computed from Text, so its change must be announced
                    // whenever Text changes.
                    OnPropertyChanged(nameof(FilteredItems));


                    // Example: typing "Button" while an item has Type "Button" and DisplayName
                    // "Button Element". Because nothing matches the typed text, SelectedItemType
                    // becomes "Button". Its callback finds the item and sets Text to "Button
                    // Element". That reenters this setter and takes the else branch, where Type
                    // already equals SelectedItemType.
                    if ((SelectedItem == null) || (SelectedItem.DisplayName != _text))
                    {
                        // When SelectedItemType and the text are both empty or whitespace, nothing
                        // is written, so an empty Text leaves an unset type unchanged.
                        if (!string.IsNullOrWhiteSpace(SelectedItemType) || !string.IsNullOrWhiteSpace(_text))
                        {
                            SelectedItemType = _text;
                        }
                    }
                    else
                    {
                        if (SelectedItemType != SelectedItem?.Type)
                        {
                            SelectedItemType = SelectedItem?.Type;
                        }
                    }
                }
            }
        }

        public FontWeight LabelFontWeight
        {
            get
            {
                return _labelFontWeight;
            }

            set
            {
                if (_labelFontWeight != value)
                {
                    _labelFontWeight = value;
                    OnPropertyChanged(nameof(LabelFontWeight));
                }
            }
        }

        public IEnumerable<object> FilteredItems
        {
            get
            {
                return GetFilteredItems();
            }
        }

        public ICommand ClearTextCommand { get; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public ObjectTypeComboboxControl()
        {
            this.ClearTextCommand = new Command(this.ClearTextCommandExecute);
            InitializeComponent();
            Loaded += ObjectTypeComboboxControl_Loaded;
        }

        private static void OnSelectedItemTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var combobox = obj as ObjectTypeComboboxControl;
            // A change made before Loaded searches an empty list and only copies the raw type
            // string into Text.
            combobox?.SetSelectedItem();
        }

        private void OnPropertyChanged(string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private void ObjectTypeComboboxControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The list is cleared first, so a control that is loaded again does not gain duplicate
            // entries.
            _availableItems.Clear();

            if (ItemsSource != null && ItemsSource.Any())
            {
                // GroupBy keeps groups in the order their first item appears, and items keep
                // source order within a group.
                var groups = ItemsSource.GroupBy(x => x.Group);

                foreach (var group in groups)
                {
                    var objectTypeGroup = new ObjectTypeGroup(group.Key, group.Select(x => x));
                    _availableItems.Add(objectTypeGroup);
                    _availableItems.AddRange(objectTypeGroup.ObjectTypes);
                }
            }

            // SelectedItemType may have been resolved against the empty list before loading, so it
            // is resolved again now that the items exist.
            SetSelectedItem();
            // The list has changed even if Text has not, so the filtered view has to be refreshed
            // explicitly.
            OnPropertyChanged(nameof(FilteredItems));
        }

        private void SetSelectedItem()
        {
            // The search runs over all available items, so the current Text does not hide the type.
            var item = _availableItems.FirstOrDefault(x => (x is ObjectTypeViewModel) && (x as ObjectTypeViewModel)?.Type == SelectedItemType) as ObjectTypeViewModel;

            if (item == null)
            {
                // When no type matches, SelectedItem keeps its previous value and only Text takes
                // the raw type string.
                Text = SelectedItemType;
            }
            else
            {
                this.SelectedItem = item;
                Text = this.SelectedItem.DisplayName;
            }
        }

        private IEnumerable<object> GetFilteredItems()
        {
            // Where is lazy, so the filter runs each time a binding enumerates FilteredItems.
            return this._availableItems.Where(item => this.ItemMatchesFilter(item, this.Text));
        }

        private void TypesComboBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Marking the key handled stops the Escape KeyUp from travelling on after the
                // popup is closed.
                TypesComboBox.IsPopupOpen = false;
                e.Handled = true;
            }
        }

        private bool ItemMatchesFilter(object item, string filterText)
        {
            if (string.IsNullOrWhiteSpace(filterText))
            {
                return true;
            }

            // A type matches on its display name or its group name. Filtering "but" therefore
            // keeps every type in a group named "Buttons".
            if (item is ObjectTypeViewModel objModel)
            {
                return TextMatchesFilter(objModel.DisplayName, filterText) || TextMatchesFilter(objModel.Group, filterText);
            }

            // A header stays visible when its own name matches or when any of its types matches,
            // so matched types never appear without their header.
            if (item is ObjectTypeGroup group)
            {
                if (TextMatchesFilter(group.DisplayName, filterText))
                {
                    return true;
                }

                return group.ObjectTypes.Any(ot => ItemMatchesFilter(ot, filterText));
            }

            // Any entry that is neither a type nor a group is dropped whenever a filter is set.
            return false;
        }

        private bool TextMatchesFilter(string text, string filterText)
        {
            // A null or whitespace text never matches a non-empty filter.
            return (string.IsNullOrWhiteSpace(filterText) || (!string.IsNullOrWhiteSpace(text) && text.InvariantContains(filterText)));
        }

        /// <summary>
        /// Empty Text removes the filter, so the opened popup lists every item. It also clears
        /// SelectedItemType through the Text setter if a type was set.
        /// </summary>
        private void ClearTextCommandExecute()
        {
            this.Text = string.Empty;
            this.TypesComboBox.Focus();
            this.TypesComboBox.IsPopupOpen = true;
        }
    }
    /// <summary>
    /// Header entry in the combo list. ObjectTypes holds the grouping's members, which are
    /// enumerated when filtering checks its children.
    /// </summary>
    public class ObjectTypeGroup
    {
        public string DisplayName { get; }

        public IEnumerable<ObjectTypeViewModel> ObjectTypes { get; }

        public ObjectTypeGroup(string name, IEnumerable<ObjectTypeViewModel> objectTypes)
        {
            DisplayName = name;
            ObjectTypes = objectTypes;
        }
    }
}
