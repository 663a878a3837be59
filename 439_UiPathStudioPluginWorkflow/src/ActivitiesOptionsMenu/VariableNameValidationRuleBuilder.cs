/*
 * Builds the name rules for one view model of type T. Each With method appends a rule closure that
 * reads the name from the validation parameters under the given key, and returns the builder so
 * calls can be chained before Build. The rules require a valid identifier for the supplied
 * language and a non-empty name. They also require the duplicate function to return false for the
 * name and the captured view model. A missing key or a non-string value makes a rule return
 * InternalErrorResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ActivitiesOptionsMenu
{
    internal class VariableNameValidationRuleBuilder<T>
    {
        private readonly T _viewModel;
        private readonly ILanguageExtensions _languageInterface;
        private readonly List<IValidationRule> _rules = new List<IValidationRule>();

        public VariableNameValidationRuleBuilder(T viewModel, ILanguageExtensions languageInterface)
        {
            _viewModel = viewModel;
            _languageInterface = languageInterface;
        }

        /// <summary>
        /// Adds the rules in the order identifier, not empty, duplicate. Despite its parameter
        /// name, the function must return true when the name is already taken, because
        /// CheckNoDuplicate negates it.
        /// </summary>
        public VariableNameValidationRuleBuilder<T> WithAllVariableRules(string variableNameMember, Func<string, T, bool> isNoDuplicateFunc)
        {
            return WithValidNameRule(variableNameMember)
                .WithNotEmptyRule(variableNameMember)
                .WithNoDuplicatesRule(variableNameMember, isNoDuplicateFunc);
        }

        public VariableNameValidationRuleBuilder<T> WithValidNameRule(string variableNameMember)
        {
            _rules.Add(new ValidationRule(parameters => CheckValidVisualBasicName(parameters, variableNameMember)));

            return this;
        }

        public VariableNameValidationRuleBuilder<T> WithNotEmptyRule(string variableNameMember)
        {
            _rules.Add(new ValidationRule(parameters => CheckVariableNameNotEmpty(parameters, variableNameMember)));

            return this;
        }

        public VariableNameValidationRuleBuilder<T> WithNoDuplicatesRule(string variableNameMember, Func<string, T, bool> isNoDuplicateFunc)
        {
            _rules.Add(new ValidationRule(parameters => CheckNoDuplicateVariableName(parameters, variableNameMember, isNoDuplicateFunc)));

            return this;
        }

        /// <summary>
        /// Copying before clearing keeps the returned rules intact and leaves the builder empty for
        /// another chain.
        /// </summary>
        public IEnumerable<IValidationRule> Build()
        {
            var definedRules = _rules.ToList();
            _rules.Clear();
            return definedRules;
        }

        private ValidationResult CheckValidVisualBasicName(Dictionary<string, object> parameters, string variableNameMember)
        {
            if (!TryGetPropertyValue(parameters, variableNameMember, out var name))
            {
                return ValidationResult.InternalErrorResult;
            }
            return CheckIsValidVisualBasicName(name);
        }

        private ValidationResult CheckIsValidVisualBasicName(string variableName)
        {
            // The status comes from the language's IsValidIdentifier; the message is formatted
            // with the name whether or not the name passes.
            return new ValidationResult
            (
                _languageInterface.IsValidIdentifier(variableName).ToValidationStatus(),
                string.Format(ExceptionMessages.AddVariable_InvalidName_WithParameter, variableName),
                severity: ValidationSeverity.Error
            );
        }

        private static ValidationResult CheckVariableNameNotEmpty(Dictionary<string, object> parameters, string variableNameMember)
        {
            if (!TryGetPropertyValue(parameters, variableNameMember, out string variableName))
            {
                return ValidationResult.InternalErrorResult;
            }
            return CheckIsEmpty(variableName);
        }

        private static ValidationResult CheckIsEmpty(string variableName)
        {
            // Only null and the empty string fail here; a name made of spaces passes this rule.
            return new ValidationResult
            (
                (!string.IsNullOrEmpty(variableName)).ToValidationStatus(),
                strings.BusinessVariables_EmptyVariableName,
                severity: ValidationSeverity.Error
            );
        }

        private IValidationResult CheckNoDuplicateVariableName(Dictionary<string, object> parameters, string variableNameMember, Func<string, T, bool> isNoDuplicateFunc)
        {
            if (!TryGetPropertyValue(parameters, variableNameMember, out string variableName))
            {
                return ValidationResult.InternalErrorResult;
            }
            return CheckNoDuplicate(variableName, isNoDuplicateFunc);
        }

        private ValidationResult CheckNoDuplicate(string variableName, Func<string, T, bool> isNoDuplicateFunc)
        {
            // The builder's view model is passed as the caller, so the list's check can skip the
            // row being validated.
            return new ValidationResult
            (
                (!isNoDuplicateFunc(variableName, _viewModel)).ToValidationStatus(),
                string.Format(strings.BusinessVariables_DuplicateVariableName, variableName),
                severity: ValidationSeverity.Error
            );
        }

        private static bool TryGetPropertyValue(Dictionary<string, object> parameters, string variableNameMember, out string propertyValue)
        {
            // The out value starts as empty, so it is never null when false is returned.
            propertyValue = string.Empty;
            if (!parameters.TryGetValue(variableNameMember, out var propObj))
            {
                return false;
            }

            // A null name fails this type test, so a row whose Name is null gets the
            // internal-error result instead of the empty-name message.
            if (!(propObj is string propStr))
            {
                return false;
            }

            propertyValue = propStr;

            return true;
        }
    }
}
