/*
 * One row of a dictionary editor, pairing a key view model with a value view model; the row is
 * valid only when both are. A primitive key gets a null check and a duplicate-key warning rule.
 * Whenever any key's ItemValue changes, the validation of every primitive key in the collection
 * runs again, so duplicate warnings appear and clear on all affected rows together.
 */
using System.Linq;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels;
using UiPath.Studio.Workflow.Shared;

namespace UiPath.Studio.Plugin.Workflow.NetCoreWindows.Widgets.DictionaryWidget;

public sealed class DictionaryKeyValuePair<T> : IDisableEditorDecorator
    where T : IItemViewModel
{
    internal DictionaryViewModel<T> _dictionaryViewModel;

    public IItemViewModel Key { get; }

    public T Value { get; }

    public bool IsValid => Key.IsValid && Value.IsValid;

    public DictionaryKeyValuePair(IItemViewModel key, T value, DictionaryViewModel<T> dictionaryViewModel)
    {
        Key = key;
        Value = value;
        _dictionaryViewModel = dictionaryViewModel;

        if (Key is PrimitiveItemViewModel primitiveKey)
        {
            primitiveKey.AddNullCheckValidation();
            primitiveKey.AddRule(new ValidationRule(args =>
            {
                // Counts the rows whose primitive key has the same ItemValue, including this row,
                // so a count above one means a duplicate. For example, keys "a", "b", "a" give a
                // count of 2 for both "a" rows, and both are warned.
                if (dictionaryViewModel.KeyValuePairsCollection.Count(pair =>
                        pair.Key is PrimitiveItemViewModel key && key.ItemValue == primitiveKey.ItemValue) > 1)
                    return new ValidationResult(ValidationStatus.Invalid, strings.Dictionary_DuplicateKeys, ValidationSeverity.Warning);

                return new ValidationResult(ValidationStatus.Valid, ValidationSeverity.Warning);
            }), ["ItemValue"]);
            primitiveKey.PropertyChanged += PrimitiveKey_PropertyChanged;
        }
    }

    private void PrimitiveKey_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only ItemValue changes can create or remove duplicates, so other property changes are
        // ignored.
        if (e.PropertyName != nameof(PrimitiveItemViewModel.ItemValue)) return;
        foreach (var keyValuePair in _dictionaryViewModel.KeyValuePairsCollection)
        {
            if (keyValuePair.Key is PrimitiveItemViewModel primitiveKey)
                primitiveKey.ValidateItem();
        }
    }
}
