/*
 * Code-behind for a property editor that shows an enum-typed activity argument as a list of its
 * members and keeps the list selection and the model in step. On load it resolves the parent model
 * item from the owner activity and hierarchy path, fills Enums from the argument's generic type,
 * reads the current value into Expression and subscribes to the parent's property changes. Values
 * coming from the model flow into SelectedEnum with a guard flag set. A user's selection writes a
 * new literal argument into the model, which then returns through ModelItemPropertyChanged.
 * Unloading drops the subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using UiPath.Shared.Activities.Design.Controls.Models;
using UiPath.Shared.Activities.Design.Services;
using UiPath.Shared.Activities.Services;

namespace UiPath.Shared.Activities.Design.Controls.PropertyEditors
{
    public partial class EnumPropertyEditorControl : INotifyPropertyChanged
    {
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register(nameof(PropertyName), typeof(string), typeof(EnumPropertyEditorControl));
        public static readonly DependencyProperty IsPropertyEditorProperty =
            DependencyProperty.Register(nameof(IsPropertyEditor), typeof(bool), typeof(EnumPropertyEditorControl));
        public static readonly DependencyProperty OwnerActivityProperty =
            DependencyProperty.Register(nameof(OwnerActivity), typeof(ModelItem), typeof(EnumPropertyEditorControl));
        public static readonly DependencyProperty PropertyHierarchyPathProperty =
            DependencyProperty.Register(nameof(PropertyHierarchyPath), typeof(string), typeof(EnumPropertyEditorControl));
        private ModelItem _expression;
        private string _hintText;
        private Type _type;
        /// <summary>
        /// True only while SetSelectedEnum assigns SelectedEnum, so that assignment does not write
        /// back to the model.
        /// </summary>
        private bool _selectionChangedFromCodeBehind;
        private EnumNode _selectedEnum;
        private ModelItem _parentModelItem;
        private readonly EnumModelItemService _enumModelItemService;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<EnumNode> Enums { get; } = new ObservableCollection<EnumNode>();

        // Using ModelItemService to have designer specific GetEditingContext
        // to have ImportedNamespaces obtained from the Args
        private readonly ModelItemService _modelItemService = new ModelItemService();
        private readonly EnumService _enumService = new EnumService();

        public string PropertyName
        {
            get { return GetValue(PropertyNameProperty) as string; }
            set { SetValue(PropertyNameProperty, value); }
        }

        public bool IsPropertyEditor
        {
            get { return GetValue(IsPropertyEditorProperty) is bool bValue && bValue; }
            set { SetValue(IsPropertyEditorProperty, value); }
        }

        public ModelItem OwnerActivity
        {
            get { return GetValue(OwnerActivityProperty) as ModelItem; }
            set { SetValue(OwnerActivityProperty, value); }
        }

        public string PropertyHierarchyPath
        {
            get { return GetValue(PropertyHierarchyPathProperty) as string; }
            set { SetValue(PropertyHierarchyPathProperty, value); }
        }

        public ModelItem Expression
        {
            get { return _expression; }
            set
            {
                // The field is passed by reference, so EnumModelItemService sets _expression here;
                // this setter never assigns it directly.
                _enumModelItemService.SetExpression(ExpressionType, value, _parentModelItem?.Properties[PropertyName],
                    OwnerActivity?.GetEditingContext(),ref _expression);

                // The selection is then derived from the literal that the service extracts from
                // the incoming value.
                SetSelectedEnum(_enumModelItemService.GetLiteral(ExpressionType, value));

                OnNotifyPropertyChanged();
            }
        }

        public string HintText
        {
            get
            {
                return _hintText;
            }
            set
            {
                _hintText = value;
                OnNotifyPropertyChanged();
            }
        }

        public Type ExpressionType
        {
            get { return _type; }
            set
            {
                _type = value;
                // Each time the type is set, its namespace is also added to the owner activity's
                // editing context through NamespaceImporter.
                ImportNamespace(value);
                OnNotifyPropertyChanged();
            }
        }

        private void ImportNamespace(Type type)
        {
            NamespaceImporter.AddImportedNamespace(type, OwnerActivity.GetEditingContext());
        }

        public EnumNode SelectedEnum
        {
            get
            {
                return _selectedEnum;
            }
            set
            {
                // should prevent updating expression in case SelectedEnum is set from `SetSelectedEnum` method
                if (!_selectionChangedFromCodeBehind && value != null)
                {
                    // A user's selection is rebuilt from its int value as an ExpressionType
                    // member, wrapped in a literal argument and written to the model property; for
                    // example, Item 2 becomes Enum.ToObject(type, 2). A null selection never
                    // writes.
                    _parentModelItem?.Properties[PropertyName]?.SetValue(ArgumentFactoryHelper.CreateLiteralWithReflection(Enum.ToObject(ExpressionType, value.Item)));
                    // Expression is announced as changed here, although its field is only updated
                    // when the model change comes back through ModelItemPropertyChanged.
                    OnNotifyPropertyChanged(nameof(Expression));
                }

                _selectedEnum = value;
                OnNotifyPropertyChanged();
            }
        }

        public EnumPropertyEditorControl()
        {
            _enumModelItemService = new EnumModelItemService(_enumService,_modelItemService);
            Loaded += EditorControlLoaded;
            Unloaded += EditorControlUnloaded;
            InitializeComponent();
        }

        private void SetEnumSource()
        {
            // The generic argument type of the named property decides the list; when it is null or
            // not an enum, Enums stays empty and ExpressionType keeps its previous value.
            var type = _modelItemService.GetGenericArgumentType(_parentModelItem?.Properties[PropertyName]);
            if (type != null && type.IsEnum)
            {
                ExpressionType = type;
                foreach (var enumItem in Enum.GetValues(ExpressionType))
                {
                    // Convert.ToInt32 reads the underlying value of the enum, whatever its
                    // underlying type.
                    Enums.Add(new EnumNode(Enum.GetName(ExpressionType, enumItem), Convert.ToInt32(enumItem)));
                }
            }
        }

        /// <summary>
        /// Null clears the selection. A value with no matching member clears the model property,
        /// and that change comes back through ModelItemPropertyChanged as a null Expression. An
        /// enum literal is read by its value; any other literal that cannot unbox to int is traced,
        /// and the selection is cleared.
        /// </summary>
        private void SetSelectedEnum(object literal)
        {
            if (literal == null)
            {
                SelectedEnum = null;
                return;
            }

            try
            {
                // Enum literals convert by value; any other literal must already be a boxed int,
                // or the unboxing throws the InvalidCastException handled below.
                var literalEnum = literal is Enum ? Convert.ToInt32(literal) : (int)literal;
                // Matching is by int value and the first match wins; for example, a literal of
                // value 3 selects the node whose Item is 3.
                var selectedEnum = Enums.FirstOrDefault(e => e.Item == literalEnum);
                if (selectedEnum == null)
                {
                    _parentModelItem?.Properties[PropertyName]?.SetValue(null);
                    return;
                }

                // The flag wraps the assignment so the SelectedEnum setter only stores the node
                // and raises notification.
                _selectionChangedFromCodeBehind = true;
                SelectedEnum = selectedEnum;
                _selectionChangedFromCodeBehind = false;
            }
            catch (InvalidCastException exception)
            {
                Trace.TraceWarning(exception.ToString());
                SelectedEnum = null;
            }
        }

        private void EditorControlUnloaded(object sender, RoutedEventArgs e)
        {
            // Only the handler is removed; _parentModelItem stays set until the next load replaces
            // it.
            if (_parentModelItem != null)
            {
                _parentModelItem.PropertyChanged -= ModelItemPropertyChanged;
            }
        }

        private void EditorControlLoaded(object sender, RoutedEventArgs e)
        {
            // Without an owner activity nothing is resolved or subscribed, and Expression stays
            // unset.
            if (OwnerActivity == null)
            {
                return;
            }

            _parentModelItem = _modelItemService.GetParentModelItem(OwnerActivity, PropertyHierarchyPath);
            HintText = _modelItemService.GetArgumentAttribute<DescriptionAttribute>(_parentModelItem, PropertyName)?.Description;

            // Order matters: the parent must be resolved first, and SetEnumSource must fill Enums
            // before Expression is set, because SetSelectedEnum matches against Enums.
            SetEnumSource();
            Expression = _parentModelItem.Properties[PropertyName]?.Value;

            // The subscription comes after the initial read; each later change to the named
            // property refreshes Expression through ModelItemPropertyChanged.
            _parentModelItem.PropertyChanged += ModelItemPropertyChanged;
        }

        private void ModelItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to other properties of the parent item are ignored.
            if (e.PropertyName == PropertyName)
            {
                Expression = _parentModelItem?.Properties[PropertyName]?.Value;
            }
        }

        private void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
