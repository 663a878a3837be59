/*
 * Holds the text being composed as a string with expression placeholders and, on confirmation,
 * turns it into either a literal or an expression for the edited property. The constructor loads
 * the property's current content into placeholder form and records whether the property is
 * anything other than InArgument<string>, which rules out literal output. OnConfirmed splits the
 * placeholder text into tokens and picks the output form from their count and type. It sets
 * ResultingStringExpression and InterpretAs together before delegating to the base. Validation
 * rejects empty placeholder text.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer
{
    public class TextComposerViewModel : BaseComposerViewModel
    {
        private readonly TextComposerExpressionParser _parser;
        /// <summary>
        /// True when the property type is not InArgument&lt;string&gt;; plain text is then still
        /// emitted as a composed expression instead of a literal.
        /// </summary>
        private readonly bool _forceOutputAsExpression;

        public string ResultingStringExpression { get; protected set; }
        public bool IsConfirmed { get; private set; }
        public string EditorDescription { get; private set; }

        private string _currentTextWithPlaceholders = string.Empty;
        public override string CurrentTextWithPlaceholders
        {
            get => _currentTextWithPlaceholders;
            set => SetIfChanged(value, ref _currentTextWithPlaceholders, nameof(CurrentTextWithPlaceholders));
        }

        public ExpressionActionType InterpretAs { get; private set; } = ExpressionActionType.Expression;

        public TextComposerViewModel(IExpressionEditorWrapper editorWrapper, BaseComposerPopupButtonViewModel popupButtonViewModel, TextComposerExpressionParser expressionParser, IExpressionService expressionService)
            :base(editorWrapper, expressionService, popupButtonViewModel)
        {
            _parser = expressionParser;
            var underlyingProperty = editorWrapper.GetUnderlyingProperty();
            if (underlyingProperty.PropertyType != typeof(System.Activities.InArgument<string>))
            {
                _forceOutputAsExpression = true;
            }
            var contentWithPlaceHolders = underlyingProperty.GetContentWithPlaceHolders(_parser);
            // When the property's content does not convert to placeholders, the text stays empty.
            if (contentWithPlaceHolders != null)
            {
                CurrentTextWithPlaceholders = contentWithPlaceHolders;
            }
            EditorTitle = LocalizationResources.strings.TextComposerTitle;
            EditorDescription = underlyingProperty.GetDisplayName();
        }

        public override bool OnConfirmed()
        {
            void OutputAsSimpleExpression(string expressionText)
            {
                ResultingStringExpression = expressionText;
                InterpretAs = ExpressionActionType.Expression;
            }

            void OutputAsLiteral(string value)
            {
                var resultString = _parser.Tokenizer.EscapeStringLiteral(value);
                // Stores the escaped text without its first and last character.
                ResultingStringExpression = resultString.Substring(1, resultString.Length - 2);
                InterpretAs = ExpressionActionType.Literal;
            }
            
            void OutputAsComposerExpression()
            {
                // If the parser returns null, the placeholder text itself is used as the
                // expression.
                ResultingStringExpression = _parser.ToComposerExpression(CurrentTextWithPlaceholders, true) ?? CurrentTextWithPlaceholders;
                InterpretAs = ExpressionActionType.Expression;
            }

            var tokens = TextComposerExpressionParser.SplitByExpressionPlaceholderValue(CurrentTextWithPlaceholders).ToArray();
            // Only a single token can be emitted in a simpler form; zero or several tokens always
            // go through the composer expression.
            if (tokens.Length == 1)
            {
                switch (tokens[0].Type)
                {
                    case TextComposerTokenType.SimpleText:
                        // Plain text becomes a composed expression when the property is not
                        // InArgument<string> or the text contains a straight or curly double
                        // quote, and a literal otherwise. Example: on an InArgument<string>
                        // property, Hello becomes a literal, while Say "Hi" becomes a composed
                        // expression.
                        if (_forceOutputAsExpression)
                        {
                            OutputAsComposerExpression();
                        }
                        else if (ResultContainsSpecialCharacters(tokens[0]))
                        {
                            OutputAsComposerExpression();
                        }
                        else
                        {
                            OutputAsLiteral(tokens[0].RawString);
                        }
                        break;
                    case TextComposerTokenType.Expression:
                        // A lone expression token is passed through unchanged as the resulting
                        // expression.
                        OutputAsSimpleExpression(tokens[0].RawString);
                        break;
                    default:
                        break;
                }
            } else
            {
                OutputAsComposerExpression();
            }
            
            IsConfirmed = true;
            return base.OnConfirmed();
        }

        public override IValidationResult ApplyRule(Dictionary<string, object> propertiesValues)
        {
            // Empty or missing placeholder text is reported as invalid with error severity; any
            // other text is valid.
            return new ValidationResult(string.IsNullOrEmpty(propertiesValues[nameof(CurrentTextWithPlaceholders)] as string)
                    ? ValidationStatus.Invalid
                    : ValidationStatus.Valid,
                ValidationSeverity.Error);
        }

        protected override void AddValidationProperties(Dictionary<string, object> properties)
        {
            // Supplies the value that ApplyRule reads under the same key.
            properties[nameof(CurrentTextWithPlaceholders)] = CurrentTextWithPlaceholders;
        }

        private bool ResultContainsSpecialCharacters(TextComposerToken token)
        {
            return token.RawString.Contains("\"") || token.RawString.Contains("“") || token.RawString.Contains("”");
        }
    }
}
