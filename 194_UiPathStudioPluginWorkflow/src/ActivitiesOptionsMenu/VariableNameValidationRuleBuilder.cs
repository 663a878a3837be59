/*
 * Builds name-validation rules for a view model whose name is read from a parameter dictionary
 * keyed by a member name. WithAllVariableRules adds the identifier rule, then the not-empty rule,
 * then the duplicate rule. Build hands out the collected rules and empties the builder, so later
 * calls on the same builder start from zero. If the keyed value is missing or is not a string,
 * each rule returns the internal-error result rather than its own message.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ActivitiesOptionsMenu
{
    internal class VariableNameValidationRuleBuilder<T>
    {
        /// <summary>
        /// Passed to the duplicate check so it can exclude this instance from the comparison.
        /// </summary>
        private readonly T _viewModel;
        private readonly ILanguageExtensions _languageInterface;
        private readonly List<IValidationRule> _rules = new List<IValidationRule>();

        public VariableNameValidationRuleBuilder(T viewModel, ILanguageExtensions languageInterface)
        {
            _viewModel = viewModel;
            _languageInterface = languageInterface;
        }

        public VariableNameValidationRuleBuilder<T> WithAllVariableRules(string variableNameMember, System.Func<string, T, bool> isNoDuplicateFunc)
        {
            return WithValidNameRule(variableNameMember)
                .WithNotEmptyRule(variableNameMember)
                .WithNoDuplicatesRule(variableNameMember, isNoDuplicateFunc);
        }

        public VariableNameValidationRuleBuilder<T> WithValidNameRule(string variableNameMember)
        {
            _rules.Add(new ValidationRule(parameters =>
                CheckValidVisualBasicName(parameters, variableNameMember)));

            return this;
        }

        public VariableNameValidationRuleBuilder<T> WithNotEmptyRule(string variableNameMember)
        {
            _rules.Add(new ValidationRule(parameters =>
                CheckVariableNameNotEmpty(parameters, variableNameMember)));

            return this;
        }

        public VariableNameValidationRuleBuilder<T> WithNoDuplicatesRule(string variableNameMember, System.Func<string, T, bool> isNoDuplicateFunc)
        {
            _rules.Add(new ValidationRule(parameters =>
                CheckNoDuplicateVariableName(parameters, variableNameMember, isNoDuplicateFunc)));

            return this;
        }

        /// <summary>
        /// The rules are copied before clearing, so the returned list is unaffected by the reset.
        /// </summary>
        public IEnumerable<IValidationRule> Build()
        {
            // return an enumerable of the rules and reset the builder for further usage
            var rules = _rules.ToList();
            _rules.Clear();
            return rules;
        }

        private ValidationResult CheckValidVisualBasicName(Dictionary<string, object> parameters, string variableNameMember)
        {
            if (!TryGetPropertyValue(parameters, variableNameMember, out var variableName))
            {
                return ValidationResult.InternalErrorResult;
            }

            return CheckIsValidVisualBasicName(variableName);
        }

        private ValidationResult CheckIsValidVisualBasicName(string variableName)
        {
            // The result is Error severity, and the message text is formatted with the name
            // whether or not the check passes.
            return new ValidationResult(
                _languageInterface.IsValidIdentifier(variableName).ToValidationStatus(),
                string.Format(ExceptionMessages.AddVariable_InvalidName_WithParameter, variableName),
                ValidationSeverity.Error);
        }

        private static ValidationResult CheckVariableNameNotEmpty(Dictionary<string, object> parameters, string variableNameMember)
        {
            if (!TryGetPropertyValue(parameters, variableNameMember, out var variableName))
            {
                return ValidationResult.InternalErrorResult;
            }

            return CheckIsEmpty(variableName);
        }

        private static ValidationResult CheckIsEmpty(string variableName)
        {
            // An empty string fails this check, while a null name never reaches it because
            // TryGetPropertyValue rejects non-strings.
            return new ValidationResult(
                (!string.IsNullOrEmpty(variableName)).ToValidationStatus(),
                strings.BusinessVariables_EmptyVariableName,
                ValidationSeverity.Error);
        }

        private IValidationResult CheckNoDuplicateVariableName(Dictionary<string, object> parameters, string variableNameMember, System.Func<string, T, bool> isNoDuplicateFunc)
        {
            if (!TryGetPropertyValue(parameters, variableNameMember, out var variableName))
            {
                return ValidationResult.InternalErrorResult;
            }

            return CheckNoDuplicate(variableName, isNoDuplicateFunc);
        }

        /// <summary>
        /// The check passes when the supplied function returns false, so it expects a function that
        /// returns true for a duplicate, as the caller's IsDuplicateName does.
        /// </summary>
        private ValidationResult CheckNoDuplicate(string variableName, System.Func<string, T, bool> isNoDuplicateFunc)
        {
            return new ValidationResult(
                (!isNoDuplicateFunc(variableName, _viewModel)).ToValidationStatus(),
                string.Format(strings.BusinessVariables_DuplicateVariableName, variableName),
                ValidationSeverity.Error);
        }

        private static bool TryGetPropertyValue(Dictionary<string, object> parameters, string variableNameMember, out string propertyValue)
        {
            // The out value is set to empty before either failure return.
            propertyValue = string.Empty;
            if (!parameters.TryGetValue(variableNameMember, out object tableName))
            {
                return false;
            }
            // A null value fails this type test, so a null name yields the internal-error result.
            if (!(tableName is string))
            {
                return false;
            }

            propertyValue = (string)tableName;
            return true;
        }
    }
}
