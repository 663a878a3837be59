/*
 * Builds validation rules for object names. Each rule reads the named property from the validation
 * arguments and first rejects a blank value with the shared empty-name message. Then it applies
 * its own check: a length limit, a uniqueness lookup, or none. The uniqueness rules call the
 * injected lookup with the stored source. They treat a null result as meaning no object already
 * has the name, and any other value as the reference of the object that has it.
 */
using System;
using UiPath.Studio.App.Validation;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser.ViewModels.Validation
{
    public class ValidationRuleFactory
    {
        /// <summary>
        /// Takes the source, a candidate name and a parent reference. The rules compare its result
        /// with null or with an object reference.
        /// </summary>
        private readonly Func<LibrarySourceModel, string, string, string> _nameExists;
        private readonly LibrarySourceModel _source;
        /// <summary>
        /// Names must be shorter than this, so 49 characters pass and 50 fail.
        /// </summary>
        public readonly int MaxNameLenght = 50;

        public ValidationRuleFactory(Func<LibrarySourceModel, string, string, string> nameExists, LibrarySourceModel source)
        {
            _nameExists = nameExists;
            _source = source;
        }

        public ValidationRule GetObjectNameLengthRule(string propName, string errorMessage)
        {
            return new ValidationRule((args) =>
            {
                var arg = args[propName]?.ToString();
                if (string.IsNullOrWhiteSpace(arg))
                {
                    return new ValidationResult(ValidationStatus.Error, Resources.EmptyObjectNameValidationMessage,
                        ValidationSeverity.Information);
                }

                // Uses errorMessage only when the length check fails; the severity is always
                // Information.
                return new ValidationResult(arg.Length < MaxNameLenght ? ValidationStatus.Valid : ValidationStatus.Error, errorMessage,
                    ValidationSeverity.Information);
            });
        }

        public ValidationRule GetObjectUniqueNameRule(string propName, string reference, string parentRef, string errorMessage)
        {
            return new ValidationRule((args) =>
            {
                var arg = args[propName]?.ToString();
                if (string.IsNullOrWhiteSpace(arg))
                {
                    return new ValidationResult(ValidationStatus.Error, Resources.EmptyObjectNameValidationMessage,
                        ValidationSeverity.Information);
                }

                // The empty start value is always replaced by the lookup result on the next line.
                var foundRef = string.Empty;
                foundRef = _nameExists(_source, arg, parentRef);
                // A match whose reference is the edited object's own passes, so keeping the
                // current name on rename is valid: if reference is "r1" and the lookup returns
                // "r1", the name is valid.
                return new ValidationResult(foundRef == null || foundRef == reference ? ValidationStatus.Valid : ValidationStatus.Error, errorMessage,
                    ValidationSeverity.Information);
            });
        }

        public ValidationRule GetObjectValidCharactersNameRule(string propName, string errorMessage)
        {
            return new ValidationRule((args) =>
            {
                var arg = args[propName]?.ToString();
                if (string.IsNullOrWhiteSpace(arg))
                {
                    return new ValidationResult(ValidationStatus.Error, Resources.EmptyObjectNameValidationMessage,
                        ValidationSeverity.Information);
                }

                // Only blank names are rejected here; any other value passes.
                return new ValidationResult(ValidationStatus.Valid,
                    ValidationSeverity.Information);
            });
        }

        public ValidationRule GetNewObjectUniqueNameRule(string propName, ObjectTreeViewModelBase objectTreeModel, string errorMessage)
        {
            return new ValidationRule((args) =>
            {
                var arg = args[propName]?.ToString();
                if (string.IsNullOrWhiteSpace(arg))
                {
                    return new ValidationResult(ValidationStatus.Error, Resources.EmptyObjectNameValidationMessage,
                        ValidationSeverity.Information);
                }

                // The selected tree item's reference is the parent scope for the lookup. It is
                // null when nothing is selected or the model is not an object node.
                var reference = (objectTreeModel?.SelectedItem?.Model as NodeModels.IObjectNodeModel)?.Reference;

                // A new object has no reference of its own, so any existing match is an error.
                return new ValidationResult(_nameExists(_source, arg, reference) == null ? ValidationStatus.Valid : ValidationStatus.Error, errorMessage,
                    ValidationSeverity.Information);
            });
        }
    }
}
