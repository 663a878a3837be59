/*
 * View models that turn a property's dictionary value into editable key/value rows and write them
 * back. DictionaryViewModel reads the key and value types from the widget's type variant and holds
 * the rows in KeyValuePairsCollection. On Save it builds a fresh dictionary, hands it to the
 * widget and then raises RequestClose. Two subclasses decide how rows are filled and saved: one
 * keeps values as workflow arguments, the other as plain converted values. Each row's key rejects
 * duplicates across the whole collection, and any key edit revalidates every key.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Workflow.Shared;
using UiPath.Studio.Workflow.Shared.Presentation;
using PrimitiveItemViewModel = UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels.PrimitiveItemViewModel;
using IPropertyViewModel = UiPath.Studio.Workflow.Shared.Presentation.IPropertyViewModel;
using System;
using UiPath.Studio.Plugin.Workflow.Widgets.NetCoreWindows.ViewModels.CollectionDialog;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using UiPath.Shared;
using ModelItem = System.Activities.Presentation.Model.ModelItem;
using UiPath.Studio.Plugin.Workflow.Extensions;
namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DictionaryWidget
{
    /// <summary>
    /// One editable row pairing a key view model with a value view model of type T, keeping a
    /// reference to its owning dictionary view model so key validation can look at the other rows.
    /// </summary>
    public sealed class DictionaryKeyValuePair<T> : IDisableEditorDecorator where T : IItemViewModel
    {
        internal DictionaryViewModel<T> _dictionaryViewModel;

        public IItemViewModel Key { get; }
        public T Value { get; }
        /// <summary>
        /// A row can be saved only when both halves pass validation; CanExecuteSave requires this
        /// of every row.
        /// </summary>
        public bool IsValid => Key.IsValid && Value.IsValid;

        public DictionaryKeyValuePair(IItemViewModel key, T value, DictionaryViewModel<T> dictionaryViewModel)
        {
            Key = key;
            Value = value;
            _dictionaryViewModel = dictionaryViewModel;

            if (Key is PrimitiveItemViewModel primitiveKey)
            {
                primitiveKey.AddNullCheckValidation();
                // Counts the rows whose primitive key has the same ItemValue as this one; for
                // example, two rows keyed "a" give a count of 2, so both fail with the
                // duplicate-keys message. While this constructor runs, the row is not yet in the
                // collection.
                primitiveKey.AddRule(new ValidationRule(args =>
                {
                    return dictionaryViewModel.KeyValuePairsCollection.Count(pair =>
                        pair.Key is PrimitiveItemViewModel pairKey && pairKey.ItemValue == primitiveKey.ItemValue) <= 1
                        ? new ValidationResult(ValidationStatus.Success)
                        : new ValidationResult(ValidationStatus.Failure, strings.Dictionary_DuplicateKeys);
                }), new[] { nameof(PrimitiveItemViewModel.ItemValue) }, true);
                // A change of this key can create or remove a duplicate on another row, so every
                // key is revalidated, not only this one.
                primitiveKey.PropertyChanged += PrimitiveKey_PropertyChanged;
            }
        }

        private void PrimitiveKey_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PrimitiveItemViewModel.ItemValue))
            {
                _dictionaryViewModel.ValidateKeys();
            }
        }
    }
    /// <summary>
    /// T is the value side's view model type; both subclasses create the keys as
    /// PrimitiveItemViewModel.
    /// </summary>
    public abstract class DictionaryViewModel<T> : NotifyPropertyChangedImpl, ICollectionViewModel where T : IItemViewModel
    {
        public event EventHandler RequestClose;

        protected Type _keyType;
        protected Type _valueType;
        protected readonly IWidgetViewModel _viewModel;

        public ObservableCollection<DictionaryKeyValuePair<T>> KeyValuePairsCollection { get; private set; }

        public Command SaveCommand { get; private set; }
        public ICommand RemoveKeyValuePairCommand { get; private set; }

        public string PropertyDescription => _viewModel.Description;
        public string ActivityDisplayName => _viewModel.ModelItem?.GetDisplayName();
        public EditingContext Context => _viewModel.ModelItem?.Root?.GetEditingContext();
        public bool IsPropertyDescriptionAvailable => !string.IsNullOrEmpty(PropertyDescription);
        /// <summary>
        /// For example, DisplayName "Headers" yields "Headers (" followed by the friendly name of
        /// the original type and ")". Because the parentheses are always present this is never
        /// empty, so the availability check below turns on ActivityDisplayName.
        /// </summary>
        public string PropertyDisplayName => _viewModel.DisplayName + " (" + _viewModel.OriginalType.FriendlyName() + ")";
        public bool IsPropertyDisplayNameAvailable => !string.IsNullOrEmpty(ActivityDisplayName) && !string.IsNullOrEmpty(PropertyDisplayName);

        public virtual bool IsExpression => false;
        public virtual bool IsDirectionVisible => false;
        public virtual bool IsTypeBrowserVisible => false;

        protected DictionaryViewModel(IWidgetViewModel widgetViewModel)
        {
            _viewModel = widgetViewModel;
            // Throws before any command exists if the type variant does not describe a
            // two-argument generic type, so the view model cannot be built for such a property.
            GetTypes(out _keyType, out _valueType);

            KeyValuePairsCollection = new ObservableCollection<DictionaryKeyValuePair<T>>();

            // The enabled state of Save comes from CanExecuteSave and is refreshed whenever rows
            // are added or removed, or their errors change.
            SaveCommand = new Command(async () => await Save(), CanExecuteSave);
            RemoveKeyValuePairCommand = new Command<DictionaryKeyValuePair<T>>(RemoveKeyValuePairFromCollection, _ => true);
        }

        public abstract Task Initialize();

        public async Task Save()
        {
            // An interface type cannot be instantiated, so a Dictionary<,> is built from the types
            // read in GetTypes; string and int, for example, give Dictionary<string, int>. A
            // concrete type is created directly and needs a public parameterless constructor.
            var results = (Activator.CreateInstance(_viewModel.OriginalType.IsInterface
                ? typeof(Dictionary<,>).MakeGenericType(_keyType, _valueType) : _viewModel.OriginalType)) as IDictionary;
            // If the created object is not a non-generic IDictionary, nothing is saved and the
            // window stays open.
            if (results is null)
            {
                return;
            }

            SaveToResults(ref results);

            await _viewModel.SetValue(results, false, true);

            // Raised only after the new value has been handed to the widget, so the window closes
            // after the value is stored.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public bool IsEmpty()
        {
            return !KeyValuePairsCollection.Any();
        }

        /// <summary>
        /// All returns true for an empty collection, so an empty dictionary can be saved.
        /// </summary>
        public virtual bool CanExecuteSave()
        {
            return KeyValuePairsCollection.All(keyValuePair => keyValuePair.IsValid);
        }

        protected abstract void SaveToResults(ref IDictionary results);
        protected abstract void AddKeyValuePairToCollection(DictionaryEntry? entry = null);

        public void Add()
        {
            AddKeyValuePairToCollection();
        }

        /// <summary>
        /// Unsubscribes the ErrorsChanged handlers attached when the row was created, so a removed
        /// row no longer refreshes the Save state.
        /// </summary>
        protected virtual void RemoveKeyValuePairFromCollection(DictionaryKeyValuePair<T> keyValuePair)
        {
            if (keyValuePair.Key is PrimitiveItemViewModel primitiveKey)
            {
                primitiveKey.ErrorsChanged -= ItemValueUpdated;
            }
            if (keyValuePair.Value is PrimitiveItemViewModel primitiveValue)
            {
                primitiveValue.ErrorsChanged -= ItemValueUpdated;
            }
            KeyValuePairsCollection.Remove(keyValuePair);
            // Removing a row can clear a duplicate, so the remaining keys and the Save state are
            // rechecked.
            ValidateKeys();
            SaveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Reruns validation on every primitive key, which re-evaluates each duplicate count
        /// against the current rows.
        /// </summary>
        internal void ValidateKeys()
        {
            foreach (var keyValuePair in KeyValuePairsCollection)
            {
                if (keyValuePair.Key is PrimitiveItemViewModel primitiveKey)
                {
                    primitiveKey.ValidateItem();
                }
            }
        }

        /// <summary>
        /// Any change in a key's or value's errors re-queries CanExecuteSave so the Save command's
        /// enabled state follows validation.
        /// </summary>
        protected void ItemValueUpdated(object sender, DataErrorsChangedEventArgs e)
        {
            SaveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Takes the key and value types from the expression type's two generic arguments; for
        /// example, Dictionary&lt;string, InArgument&lt;int&gt;&gt; gives string and
        /// InArgument&lt;int&gt;. A type variant that is not an IExpressionType, a non-generic type
        /// (empty array) or a type with other than two arguments throws ArgumentException.
        /// </summary>
        private void GetTypes(out Type keyType, out Type valueType)
        {
            if (_viewModel.TypeVariant is not IExpressionType expressionVariant)
            {
                throw new System.ArgumentException("TypeVariant");
            }

            var types = expressionVariant.ExpressionType.GetGenericArguments();
            if (types.Length != 2)
            {
                throw new System.ArgumentException("ExpressionType");
            }

            keyType = types[0];
            valueType = types[1];
        }
    }

    /// <summary>
    /// Editor for dictionaries whose values are workflow arguments: each row's value is an
    /// ArgumentItemViewModel built by the injected factory, and saving stores each row's argument
    /// under its converted key.
    /// </summary>
    public sealed class DictionaryWithExpressionValueViewModel : DictionaryViewModel<ArgumentItemViewModel>
    {
        /// <summary>
        /// Name of the property read from each value's ModelItemForBinding when saving.
        /// </summary>
        private static readonly string ArgumentName = "Argument";

        private readonly Func<IWidgetViewModel, ArgumentPropertyWrapper, ArgumentItemViewModel> _argumentItemViewModelFactory;

        public DictionaryWithExpressionValueViewModel(IWidgetViewModel widgetViewModel,
            Func<IWidgetViewModel, ArgumentPropertyWrapper, ArgumentItemViewModel> argumentItemViewModelFactory) : base(widgetViewModel)
        {
            _argumentItemViewModelFactory = argumentItemViewModelFactory;
        }

        public override async Task Initialize()
        {
            // A value that is not an IDictionary, such as null, adds no rows here; an empty
            // dictionary gets one blank row so there is something to edit.
            if ((await _viewModel.GetValue()) is IDictionary dictionary)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    AddKeyValuePairToCollection(entry);
                }
                if (dictionary.Count == 0)
                {
                    AddKeyValuePairToCollection();
                }
            }
        }

        protected override void AddKeyValuePairToCollection(DictionaryEntry? entry = null)
        {
            // For a new blank row entry is null, so the key text and existing argument are null
            // and the declared value type is used.
            var keyValue = entry?.Key?.ToString();
            PrimitiveItemViewModel keyViewModel = new PrimitiveItemViewModel(_keyType, keyValue);
            keyViewModel.ErrorsChanged += ItemValueUpdated;

            Type arg = entry?.Value?.GetType() ?? _valueType;

            var argumentDirection = ArgumentHelper.GetArgumentDirection(arg);
            // The argument's inner type is the type's first generic argument: InArgument<int>
            // gives int, while a non-generic or open generic type falls back to string.
            var argumentType = GetGenericType(arg) ?? typeof(string);
            var typeVariant = TypeVariantFactory.CreateGenericArgumentTypeVariant(argumentDirection, argumentType);
            // An existing value that is not an Argument is passed on as null.
            var argumentWrapper = new ArgumentPropertyWrapper(typeVariant, (entry?.Value) as Argument, argumentDirection);
            ArgumentItemViewModel valueViewModel = _argumentItemViewModelFactory(_viewModel, argumentWrapper);

            KeyValuePairsCollection.Add(new DictionaryKeyValuePair<ArgumentItemViewModel>(keyViewModel, valueViewModel, this));
            SaveCommand.RaiseCanExecuteChanged();
        }

        protected override void SaveToResults(ref IDictionary results)
        {
            foreach (var keyValuePair in KeyValuePairsCollection)
            {
                if (keyValuePair.Key is PrimitiveItemViewModel key)
                {
                    // The argument currently bound to the row; when it is null, a new argument of
                    // the row's item type and direction is created instead.
                    var valueArg = keyValuePair.Value.ModelItemForBinding?.Properties[ArgumentName]?.ComputedValue;
                    // Rows whose key cannot be converted are dropped; for duplicate converted keys
                    // the last row wins.
                    if (key.TryConvertItemValue(out var keyObject))
                    {
                        results[keyObject] = valueArg ?? Argument.Create(keyValuePair.Value.ItemType, keyValuePair.Value.Direction);
                    }
                }
            }
        }

        public override bool IsExpression => true;
        /// <summary>
        /// The type browser is shown only for a non-generic declared value type such as Argument;
        /// for InArgument&lt;string&gt; it is hidden.
        /// </summary>
        public override bool IsTypeBrowserVisible => !_valueType.IsGenericType;
        /// <summary>
        /// Direction can be chosen only when any Argument fits the declared value type, e.g.
        /// Argument or object, but not InArgument&lt;int&gt;.
        /// </summary>
        public override bool IsDirectionVisible => typeof(Argument).IsAssignableTo(_valueType);

        private static Type GetGenericType(Type type)
        {
            if (!type.IsGenericType || type.IsGenericTypeDefinition)
            {
                return null;
            }

            return type.GenericTypeArguments.First();
        }
    }

    /// <summary>
    /// Editor for dictionaries with plain values: key and value are both PrimitiveItemViewModel
    /// instances holding text that is converted back on save.
    /// </summary>
    internal sealed class DictionaryWithPrimitiveValueViewModel : DictionaryViewModel<PrimitiveItemViewModel>
    {
        public DictionaryWithPrimitiveValueViewModel(IWidgetViewModel widgetViewModel) : base(widgetViewModel)
        {
        }

        /// <summary>
        /// Same loading rule as the argument variant: no rows for a non-dictionary value, one blank
        /// row for an empty one.
        /// </summary>
        public override async Task Initialize()
        {
            if ((await _viewModel.GetValue()) is IDictionary dictionary)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    AddKeyValuePairToCollection(entry);
                }
                if (dictionary.Count == 0)
                {
                    AddKeyValuePairToCollection();
                }
            }
        }

        protected override void AddKeyValuePairToCollection(DictionaryEntry? entry = null)
        {
            var keyValue = entry?.Key?.ToString();
            var valueValue = entry?.Value?.ToString();

            // The runtime type of an existing value is preferred over the declared one; in a
            // Dictionary<string, object> holding 5, that value keeps type Int32 when converted
            // back.
            Type valueType = entry?.Value?.GetType() ?? _valueType;

            PrimitiveItemViewModel keyViewModel = new PrimitiveItemViewModel(_keyType, keyValue);
            PrimitiveItemViewModel valueViewModel = new PrimitiveItemViewModel(valueType, valueValue);

            keyViewModel.ErrorsChanged += ItemValueUpdated;
            valueViewModel.ErrorsChanged += ItemValueUpdated;

            KeyValuePairsCollection.Add(new DictionaryKeyValuePair<PrimitiveItemViewModel>(keyViewModel, valueViewModel, this));
            SaveCommand.RaiseCanExecuteChanged();
        }

        protected override void SaveToResults(ref IDictionary results)
        {
            foreach (var keyValuePair in KeyValuePairsCollection)
            {
                // A row is written only if both its key and its value convert; duplicate converted
                // keys overwrite earlier ones, so the last row wins.
                if (keyValuePair.Key is PrimitiveItemViewModel key && key.TryConvertItemValue(out var keyObject) && keyValuePair.Value.TryConvertItemValue(out var valueObject))
                {
                    results[keyObject] = valueObject;
                }
            }
        }

        public override bool IsExpression => false;
        public override bool IsDirectionVisible => false;
        public override bool IsTypeBrowserVisible => false;
    }
}
