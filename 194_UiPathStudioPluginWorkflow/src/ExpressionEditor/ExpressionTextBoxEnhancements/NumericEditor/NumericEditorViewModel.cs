/*
 * Generic view model behind the numeric editor dialog for a value of type T. It loads the
 * property's current expression into RawTextValue, using a preview evaluated for T when one
 * exists, and validates that text through the NumberValidatorService for T. On confirm it writes
 * GetValueToSave back to the property, or clears the property. Subclasses change only how the text
 * is loaded and saved.
 */
using System.Linq;

using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.NumericEditor
{
    internal class NumericEditorViewModel<T> : NumericEditorViewModelBaseClass
    {
        private string _rawValue = string.Empty;
        protected readonly IExpressionEditorWrapper _editor;
        private readonly NumberValidatorService<T> _validatorService;
        public override INumberValidatorService ValidatorService => _validatorService;

        public string RawTextValue
        {
            get => _rawValue;
            set => SetIfChanged(value, ref _rawValue, nameof(RawTextValue));
        }

        /// <summary>
        /// Parsed again on every read; throws FormatException or OverflowException for text that
        /// does not parse, including empty text.
        /// </summary>
        public T Value => _validatorService.Parse(RawTextValue);

        public string DisplayName { get; set; }

        public NumericEditorViewModel(IExpressionEditorWrapper editor, NumberValidatorService<T> validatorService, IExpressionService expressionService)
        {
            _validatorService = validatorService;
            _editor = editor;

            EditorTitle = LocalizationResources.strings.NumericEditorTitle;

            RawTextValue = GetValue(expressionService) ?? string.Empty;
            _editor.TryGetDisplayName(out var displayName);
            // Falls back to the generic label when the editor reports no display name.
            DisplayName = string.IsNullOrEmpty(displayName) ? LocalizationResources.strings.NumericEditorLabel : displayName;
        }

        protected string GetValue(IExpressionService expressionService)
        {
            _editor.TryGetValue(out var value);
            var variableContext = _editor.GetUnderlyingProperty().Parent.GetInScopeVariableContext();
            if (!string.IsNullOrEmpty(value))
            {
                // Shows the first preview evaluated for T in the property's variable scope;
                // without a preview, the raw expression text is kept. Null or empty values are
                // returned unchanged.
                return expressionService.GetPreviewsFor(value, variableContext, typeof(T).AssemblyQualifiedName).FirstOrDefault()?.Preview ?? value;
            }
            return value;
        }

        protected virtual string GetValueToSave()
        {
            return RawTextValue;
        }

        public override bool OnConfirmed()
        {
            var property = _editor.GetUnderlyingProperty();
            var value = GetValueToSave();
            // Empty text clears the property instead of storing an empty expression. This method
            // always returns true.
            if (string.IsNullOrEmpty(value))
            {
                property.ClearValue();
            }
            else
            {
                property.SetValueFromString(value);
            }

            return true;
        }

        protected override void AddValidationProperties(System.Collections.Generic.Dictionary<string, object> properties)
        {
            // ApplyRule reads the text back from this key.
            properties[nameof(RawTextValue)] = RawTextValue;
        }

        public override IValidationResult ApplyRule(System.Collections.Generic.Dictionary<string, object> propertiesValues)
        {
            var text = (string)propertiesValues[nameof(RawTextValue)];
            // A missing validator leaves the result null, which passes like a valid number. With
            // an int validator, abc fails as an invalid format and 99999999999 fails as out of
            // range.
            var result = _validatorService?.Validate(text);
            if (result.HasValue)
            {
                switch (result.Value)
                {
                    case NumberValidationResult.InvalidFormat:
                        return new ValidationResult(ValidationStatus.Failed, LocalizationResources.strings.InvalidNumberFormat, ValidationSeverity.Error);
                    case NumberValidationResult.Overflow:
                        return new ValidationResult(ValidationStatus.Failed, LocalizationResources.strings.NumerOutOfRange, ValidationSeverity.Error);
                }

            }
            return new ValidationResult(ValidationStatus.Passed, ValidationSeverity.Error);
        }
    }
}
