/*
 * View model behind the calculation composer dialog. The constructor seeds the editable text from
 * the edited property through CalculationComposerHelper and sets the title, description and hint.
 * On confirmation, the placeholder text is turned back into a plain expression. That expression
 * must pass both the arithmetic tokenizer and the expression service before it is recorded as the
 * result and the base confirmation runs. Otherwise the first error is shown and the dialog stays
 * open. The validation rule only flags empty text, as a warning.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.CalculationComposer
{
    public class CalculationComposerViewModel : BaseComposerViewModel
    {
        private readonly IExpressionEditorWrapper _editorWrapper;
        private readonly CalculationComposerExpressionParser _parser;

        /// <summary>
        /// The field starts as an empty string, so the text stays empty, not null, when there is
        /// nothing to seed.
        /// </summary>
        private string _currentTextWithPlaceholders = string.Empty;
        public override string CurrentTextWithPlaceholders
        {
            get => _currentTextWithPlaceholders;
            set 
            {
                SetIfChanged(value, ref _currentTextWithPlaceholders);
            }
        }

        public ExpressionActionType InterpretAs { get; private set; } = ExpressionActionType.Expression;

        public string ResultingStringExpression { get; protected set; }
        
        public bool IsConfirmed { get; private set; }
        
        public string EditorDescription { get; private set; }
        
        public CalculationComposerViewModel(IExpressionEditorWrapper editorWrapper, BaseComposerPopupButtonViewModel popupButtonViewModel, CalculationComposerExpressionParser expressionParser, IExpressionService expressionService) 
            : base(editorWrapper, expressionService, popupButtonViewModel)
        {
            _parser = expressionParser;
            _editorWrapper = editorWrapper;
            string textWithPlaceholders = CalculationComposerHelper.GetContentWithPlaceHolders(editorWrapper.GetUnderlyingProperty(), _parser);
            // A null from the helper means there is no usable existing value. The empty default is
            // kept, leaving the composer blank.
            if (textWithPlaceholders != null)
            {
                CurrentTextWithPlaceholders = textWithPlaceholders;
            }
            EditorTitle = strings.CalculationComposerTitle;
            EditorDescription = strings.CalculationComposerDescription;
            EditorHint = strings.CalculationComposerHint;
        }
        
        public override bool OnConfirmed()
        {
            string newExpression = _parser.ToComposerExpression(CurrentTextWithPlaceholders);

            // The tokens are discarded; only the validity flag and the errors are used here.
            _parser.Parse(newExpression, out bool isValid, out IEnumerable<string> errors);
            
            // The && short-circuits. When the tokenizer rejects the text, Validate is never called
            // and errors still holds the tokenizer's messages. Otherwise Validate replaces them
            // with its own.
            if (isValid && ExpressionService.Validate(newExpression, _editorWrapper.GetContext(), out errors, true))
            {
                IsConfirmed = true;
                ResultingStringExpression = newExpression;
                return base.OnConfirmed();
            }
            IsConfirmed = false;
            // When the error sequence is empty, FirstOrDefault leaves ErrorMessage null even
            // though confirmation failed.
            ErrorMessage = errors.FirstOrDefault();
            return false;
        }
        
        public override IValidationResult ApplyRule(Dictionary<string, object> propertiesValues)
        {
            // The value comes from AddValidationProperties below. Null or empty text is reported
            // as Invalid, but only with Warning severity.
            var text = propertiesValues[nameof(CurrentTextWithPlaceholders)] as string;
            return new ValidationResult(string.IsNullOrEmpty(text) ? ValidationStatus.Invalid : ValidationStatus.Valid, ValidationSeverity.Warning);
        }
        protected override void AddValidationProperties(Dictionary<string, object> properties)
        {
            properties[nameof(CurrentTextWithPlaceholders)] = CurrentTextWithPlaceholders;
        }
    }
}
