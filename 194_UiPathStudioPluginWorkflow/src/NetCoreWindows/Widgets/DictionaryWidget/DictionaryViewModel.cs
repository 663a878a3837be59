/*
 * Base view model for a dialog that edits a dictionary-typed activity property as a list of
 * key/value rows. The constructor reads the key and value types from the property's two-argument
 * generic expression type and reads the dialog texts from widget metadata. Subclasses load rows in
 * Initialize, create rows in AddKeyValuePairToCollection and copy rows into the result in
 * SaveToResults. Save builds a new dictionary, passes it to the widget view model and raises
 * RequestClose. SaveCommand's enabled state follows row validity through RaiseCanExecuteChanged.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.NetCoreWindows.Widgets.DictionaryWidget;

public abstract class DictionaryViewModel<T> : NotifyPropertyChangedImpl, ICollectionViewModel
    where T : IItemViewModel
{
    /// <summary>
    /// Set once, by GetTypes in the constructor, from the two generic arguments of the expression
    /// type.
    /// </summary>
    protected Type _keyType;
    protected Type _valueType;

    protected readonly IWidgetViewModel _viewModel;

    public event EventHandler RequestClose;

    public ObservableCollection<DictionaryKeyValuePair<T>> KeyValuePairsCollection { get; private set; }

    public virtual bool IsExpression => false;

    public virtual bool IsDirectionVisible => false;

    public virtual bool IsTypeBrowserVisible => false;

    public Command SaveCommand { get; private set; }

    public ICommand RemoveKeyValuePairCommand { get; private set; }

    public string PropertyDescription => _viewModel.Description;

    public string ActivityDisplayName => _viewModel.ModelItem?.GetDisplayName();

    public EditingContext Context => _viewModel.ModelItem?.Root?.GetEditingContext();

    public bool IsPropertyDescriptionAvailable => !string.IsNullOrEmpty(PropertyDescription);

    public string PropertyDisplayName =>
        $"{_viewModel.DisplayName} ({_viewModel.OriginalType.FriendlyName()})";

    public bool IsPropertyDisplayNameAvailable =>
        !string.IsNullOrEmpty(ActivityDisplayName) && !string.IsNullOrEmpty(PropertyDisplayName);

    public string WindowDescription { get; init; }

    public string ColumnKeyName { get; init; }

    public string ColumnKeyDescription { get; init; }

    public string ColumnKeyHint { get; init; }

    public string ColumnValueName { get; init; }

    public string ColumnValueDescription { get; init; }

    public string ColumnValueHint { get; init; }

    protected DictionaryViewModel(IWidgetViewModel widgetViewModel)
    {
        _viewModel = widgetViewModel;
        // GetTypes runs first and throws ArgumentException when the type variant is not an
        // IExpressionType or does not have exactly two generic arguments, so construction fails
        // for any type that is not dictionary-shaped.
        GetTypes(out _keyType, out _valueType);
        KeyValuePairsCollection = [];

        SaveCommand = new Command(async () =>
            {
                await Save();
            }, CanExecuteSave);
        // Removing a row is always allowed, because the can-execute predicate returns true for
        // every row.
        RemoveKeyValuePairCommand = new Command<DictionaryKeyValuePair<T>>(RemoveKeyValuePairFromCollection, _ => true);

        // Metadata keys that are missing fall back to the given defaults; the hint and
        // window-description lookups use the extension's own default.
        var metadata = _viewModel.Widget?.WidgetInfo.Metadata;
        WindowDescription = metadata.GetValueOrDefault("WindowDescription");
        ColumnKeyName = metadata.GetValueOrDefault("ColumnKeyTitle", strings.CollectionWidget_KeyColumnName);
        ColumnKeyDescription = metadata.GetValueOrDefault("ColumnKeyDescription", string.Empty);
        ColumnKeyHint = metadata.GetValueOrDefault("ColumnKeyHint");
        ColumnValueName = metadata.GetValueOrDefault("ColumnValueTitle", strings.CollectionWidget_ValueColumnName);
        ColumnValueDescription = metadata.GetValueOrDefault("ColumnValueDescription", string.Empty);
        ColumnValueHint = metadata.GetValueOrDefault("ColumnValueHint");
    }

    public abstract Task Initialize();

    public async Task Save()
    {
        // An interface type cannot be instantiated, so a Dictionary over the resolved key and
        // value types is built instead, while a concrete type is created through its parameterless
        // constructor. If the created object is not an IDictionary, result is null and Save
        // returns without closing the dialog.
        var result = Activator.CreateInstance(
            _viewModel.OriginalType.IsInterface
                ? typeof(Dictionary<,>).MakeGenericType(_keyType, _valueType)
                : _viewModel.OriginalType) as IDictionary;
        if (result == null) return;
        // Passed by ref, so a subclass may replace the dictionary instance as well as fill it.
        SaveToResults(ref result);

        await _viewModel.SetValue(result);
        // Closing is requested only after SetValue has completed.
        RequestClose?.Invoke(this, EventArgs.Empty);
    }

    public bool IsEmpty()
    {
        return KeyValuePairsCollection.Any() == false;
    }

    /// <summary>
    /// An empty collection counts as valid by default, so saving an empty dictionary is allowed.
    /// </summary>
    public virtual bool CanExecuteSave()
    {
        return KeyValuePairsCollection.All(keyValuePair => keyValuePair.IsValid);
    }

    public void Add()
    {
        AddKeyValuePairToCollection();
    }

    protected abstract void SaveToResults(ref IDictionary results);

    protected abstract void AddKeyValuePairToCollection(DictionaryEntry? entry = null);

    /// <summary>
    /// Detaches ItemValueUpdated from the primitive key and value before removing the row, then
    /// refreshes SaveCommand, because the removed row may have been the only invalid one.
    /// </summary>
    protected virtual void RemoveKeyValuePairFromCollection(DictionaryKeyValuePair<T> keyValuePair)
    {
        if (keyValuePair.Key is PrimitiveItemViewModel key) key.ErrorsChanged -= ItemValueUpdated;
        if (keyValuePair.Value is PrimitiveItemViewModel value) value.ErrorsChanged -= ItemValueUpdated;
        KeyValuePairsCollection.Remove(keyValuePair);
        SaveCommand.RaiseCanExecuteChanged();
    }

    protected void ItemValueUpdated(object sender, DataErrorsChangedEventArgs e)
    {
        SaveCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// For example, a Dictionary&lt;string, int&gt; expression type gives a keyType of string and a
    /// valueType of int.
    /// </summary>
    private void GetTypes(out Type keyType, out Type valueType)
    {
        if (_viewModel.TypeVariant is not IExpressionType expressionType)
            throw new ArgumentException(nameof(_viewModel.TypeVariant));
        var typeArguments = expressionType.ExpressionType.GetGenericArguments();
        if (typeArguments.Length != 2)
            throw new ArgumentException(nameof(expressionType.ExpressionType));
        keyType = typeArguments[0];
        valueType = typeArguments[1];
    }
}
