/*
 * Backs a dialog where the user types a binding name and saves it. The name is checked against a
 * fixed set of rules, and the actual rename or create work is left to subclasses. Reset must run
 * before validation is used: it fills the set of identifiers already in use, which ApplyRule
 * needs, and on its first call it hooks the validation. Setting Name re-runs validation and
 * refreshes SaveCommand. SaveCommand can run only while the name is valid, and it runs
 * ProcessBindingName inside one editing scope on the target property's parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Activities.Presentation.Model;

using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.CoreIpc;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts.State;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

using strings = UiPath.Studio.Plugin.Workflow.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.ActivityBinding
{
    public abstract class BindingNameBaseViewModel : NotifyDataErrorInfoImpl, IValidationRule, IResettable
    {
        #region Constructors
        public BindingNameBaseViewModel(ModelItemExpressionContext container, IActivityBindingService activityBindingService, ICommandFactory commandFactory, ModelProperty targetProperty)
        {
            _container = container;
            _activityBindingService = activityBindingService;
            _targetProperty = targetProperty;
            _commandFactory = commandFactory;

            // The can-execute check reads IsValid, so the Name setter and the ErrorsChanged
            // handler added in Reset both have to keep the command's state current.
            SaveCommand = _commandFactory.CreateCommand(ExecuteProcessing, () => IsValid);
        }

        #endregion


        #region Properties

        public Command SaveCommand { get; private set; }

        public string Name
        {
            get => _name;
            set
            {
                SetIfChanged(value, ref _name);
                SaveCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion


        #region Public Methods
        public virtual IValidationResult ApplyRule(Dictionary<string, object> propertiesValues)
        {
            // Both keys come from GetPropertiesValues. If Reset has not run yet, the identifiers
            // value is null and the duplicate check further down would throw.
            var newBindingName = propertiesValues[nameof(Name)] as string;
            var previouslyKnownIdentifiers = propertiesValues[KnownIdentifiers] as IEnumerable<string>;

            // Checks run in a fixed order and stop at the first failure: empty, then surrounding
            // whitespace, then disallowed characters, then names already in use.
            if (string.IsNullOrEmpty(newBindingName))
            {
                return new ValidationResult(ValidationStatus.Invalid, strings.BindingNameCannotBeNull, ValidationSeverity.Error);
            }

            if (newBindingName.Trim() != newBindingName)
            {
                return new ValidationResult(ValidationStatus.Invalid, strings.BindingNameCannotContainLeadingOrTrailingSpaces, ValidationSeverity.Error);
            }

            // The HashSet collapses repeats, so "a[[b]" reports "[, ]" rather than listing "["
            // twice.
            var invalidChars = new HashSet<char>(newBindingName.ToCharArray().Where(c => _disallowedIdentifierChars.Contains(c)));
            if (invalidChars.Any())
            {
                var invalidCharsStr = string.Join(", ", invalidChars);
                return new ValidationResult(ValidationStatus.Invalid, string.Format(strings.BindingNameContainsDisallowedChars, invalidCharsStr), ValidationSeverity.Error);
            }

            // _knownIdentifiers is a deferred LINQ query, so this Contains runs GetAllExpressions
            // and every preview lookup again on each validation.
            if (previouslyKnownIdentifiers.Contains(newBindingName))
            {
                return new ValidationResult(ValidationStatus.Invalid, strings.BindingNameAlreadyExists, ValidationSeverity.Error);
            }

            return new ValidationResult(ValidationStatus.Valid, ValidationSeverity.Error);
        }


        /// <summary>
        /// Supplies the dictionary that ApplyRule reads, so these keys must match the ones
        /// ApplyRule looks up.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues()
        {
            return new Dictionary<string, object>
            {
                { nameof(Name), Name },
                { KnownIdentifiers, _knownIdentifiers },
            };
        }

        public void Reset()
        {
            // Builds the set of binding names already in the container from each expression's
            // preview. Expressions with no preview are skipped.
            _knownIdentifiers = _container.GetAllExpressions()
                .Select(e => _activityBindingService.GetBindingPreview(_container, e))
                .Where(p => p != null)
                .Select(p => p.Preview);

            // The guard makes sure the ErrorsChanged subscription and the rule registration happen
            // once, even when the dialog is reset many times.
            if (!_validationActivated)
            {
                ErrorsChanged += (s, e) => OnPropertyChanged(nameof(IsValid));

                AddRule(this, new[] { nameof(Name) }, true);

                _validationActivated = true;
            }

            // Runs after _knownIdentifiers is refreshed, so a subclass that sets Name here is
            // validated against current data.
            ResetInternal();
        }

        protected virtual void ResetInternal()
        {
        }

        public abstract void ProcessBindingName(string desiredName);
        #endregion


        #region Private methods

        private void ExecuteProcessing()
        {
            // All model edits made by ProcessBindingName share this one scope. If that method
            // throws, Complete is never reached.
            using (var editingScope = _targetProperty.Parent.BeginEdit())
            {
                ProcessBindingName(Name);
                editingScope.Complete();
            }
        }

        #endregion Private methods


        #region Variables

        /// <summary>
        /// Dictionary key for the known identifiers entry; it is shared by GetPropertiesValues and
        /// ApplyRule.
        /// </summary>
        protected const string KnownIdentifiers = "KnownIdentifiers";

        protected readonly ModelItemExpressionContext _container;
        protected IEnumerable<string> _knownIdentifiers;

        protected string _name;

        protected readonly IActivityBindingService _activityBindingService;
        protected readonly ModelProperty _targetProperty;

        protected readonly ICommandFactory _commandFactory;

        /// <summary>
        /// A name containing any of these characters is rejected by ApplyRule.
        /// </summary>
        protected readonly char[] _disallowedIdentifierChars = new[] { '\"', '\\', '[', ']', '{', '}', '<', '>' };

        protected bool _validationActivated;
        #endregion Variables
    }
}
