/*
 * Holds one primitive collection entry as text plus a target type, and checks that the text
 * converts to that type, reporting failures as warnings through the inherited data-error support.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels
{
    public sealed class PrimitiveItemViewModel : NotifyDataErrorInfoImpl, IItemViewModel
    {
        private string _itemValue;

        public PrimitiveItemViewModel(Type itemType, string itemValue = null)
        {
            ItemType = itemType;
            _itemValue = itemValue;
            // Re-raises IsValid whenever the error set changes so that bindings on it refresh.
            ErrorsChanged += (s, e) => OnPropertyChanged(nameof(IsValid));
            AddValidationRules();
        }

        public Type ItemType { get; private set; }

        public string ItemValue
        {
            get => _itemValue;
            set
            {
                // Raises change notification on every assignment but does not run the rules;
                // ValidateItem does that.
                _itemValue = value;
                OnPropertyChanged(nameof(ItemValue));
            }
        }

        /// <summary>
        /// Uses Convert.ChangeType: for an Int32 item, "42" gives 42 and true, while "abc" throws,
        /// is traced and gives false; a null value gives false without trying.
        /// </summary>
        public bool TryConvertItemValue(out object convertedValue)
        {
            convertedValue = null;

            try
            {
                if (ItemValue == null)
                {
                    return false;
                }

                convertedValue = Convert.ChangeType(ItemValue, ItemType);

                return convertedValue != null || ItemType == typeof(string);
            }
            catch (Exception e)
            {
                Trace.WriteLine($"Convert.ChangeType exception: {e.Message}");
            }

            return false;
        }

        public void ValidateItem()
        {
            Validate();
        }

        /// <summary>
        /// Optional second rule, added only on request, that warns when the text is null or empty.
        /// </summary>
        public void AddNullCheckValidation()
        {
            AddRule(new ValidationRule(args => string.IsNullOrEmpty(ItemValue) ? new ValidationResult(ValidationStatus.Warning, strings.DictionaryWidget_NullOrEmptyValue, ValidationSeverity.Standard) : new ValidationResult(ValidationStatus.Success, ValidationSeverity.Standard), new[] { nameof(ItemValue) }));
        }

        protected override Dictionary<string, object> GetPropertiesValues()
        {
            // Supplies the value the rules examine, keyed by the same property name the rules
            // list.
            return new Dictionary<string, object> {{nameof(ItemValue), ItemValue}};
        }

        private void AddValidationRules()
        {
            AddRule(new ValidationRule(args => TryConvertItemValue(out _) ? new ValidationResult(ValidationStatus.Success, ValidationSeverity.Standard) : new ValidationResult(ValidationStatus.Warning, strings.CollectionWidget_UnableToConvert, ValidationSeverity.Standard), new[] { nameof(ItemValue) }));
        }
    }
}
