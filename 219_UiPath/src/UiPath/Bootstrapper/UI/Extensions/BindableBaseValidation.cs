/*
 * Base class for Prism view models that check their own properties through data-annotation
 * attributes and the WPF IDataErrorInfo indexer. IsValid first clears the error and warning lists.
 * ValidateProperties then raises PropertyChanged for each property that carries a
 * ValidationAttribute, or a ValidateAtUpgrade attribute during upgrades, while IsValidating is
 * set. Bindings that re-read those properties query the indexer, which adds each message to
 * ValidationErrors. After that, the install or upgrade hook runs, and any collected errors or
 * warnings are shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Bootstrapper.UI.Validations;
using Prism.Mvvm;
using UiPath.Bootstrapper.UI.Components;

namespace UiPath.Bootstrapper.UI.Extensions
{
    public class BindableBaseValidation : BindableBase, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// May be null. The UI calls below then go straight to RaisePropertyChanged or a Windows
        /// Forms message box, and the busy indicator is skipped.
        /// </summary>
        public IInteractionService InteractionService { get; protected set; }
        /// <summary>
        /// Cleared at the start of each IsValid call, then filled by the indexer during the
        /// validation pass.
        /// </summary>
        protected List<string> ValidationErrors;
        /// <summary>
        /// Public, unlike ValidationErrors. IsValid treats any entry as a warning that the user may
        /// accept or cancel.
        /// </summary>
        public List<string> ValidationWarnings;
        public bool IsValidating { get; protected set; }

        /// <summary>
        /// Distinct drops duplicates, which appear when the indexer is asked more than once about
        /// the same property.
        /// </summary>
        public string ValidationErrorsDisplayMessage => string.Join(Environment.NewLine, ValidationErrors.Distinct());
        public string ValidationWarningsDisplayMessage => string.Join(Environment.NewLine, ValidationWarnings.Distinct());

        protected BindableBaseValidation(IInteractionService interactionService)
        {
            InteractionService = interactionService;
            IsValidating = false;

            ValidationErrors = new List<string>();
            ValidationWarnings = new List<string>();
        }

        /// <summary>
        /// The object-level IDataErrorInfo error is always empty; only per-property errors are
        /// reported.
        /// </summary>
        public string Error => string.Empty;

        public string this[string columnName]
        {
            get
            {
                // Outside a validation pass the indexer reports no error, so bound controls show
                // nothing while the user edits.
                if (!IsValidating)
                    return string.Empty;

                var result = ValidateProperty(columnName);
                // Every query appends its messages, so the same message can be added several
                // times; the display messages use Distinct to hide this.
                ValidationErrors.AddRange(result);
                // The control shows only the first message. When the property is valid the result
                // is null, which WPF treats as no error.
                return result.FirstOrDefault();
            }
        }

        protected virtual IEnumerable<string> ValidateProperty(string propertyName)
        {
            // propertyName must name a public property of the runtime type; otherwise GetProperty
            // returns null and GetValue throws.
            System.Reflection.PropertyInfo property = GetType().GetProperty(propertyName);
            ValidationContext context = new ValidationContext(this) { MemberName = propertyName };

            var validationResults = new List<ValidationResult>();
            // Checks only the attributes on this one property and adds any failures to
            // validationResults.
            Validator.TryValidateProperty(property.GetValue(this), context, validationResults);

            return validationResults.Select(err => err.ErrorMessage);
        }

        /// <summary>
        /// Returns false if there is any error. If there are warnings and the warning box is shown,
        /// it returns the user's OK or Cancel choice; otherwise it returns true.
        /// </summary>
        public virtual bool IsValid(bool forInstall = true, bool showErrorMessageBox = true, bool showWarningsMessageBox = true)
        {
            ValidationErrors.Clear();
            ValidationWarnings.Clear();

            // Attribute checks run before the custom hooks, so anything a hook adds joins the
            // attribute errors in the same lists.
            ValidateProperties(forInstall);

            if (forInstall) {
                PerformCustomValidation();
            }
            else
            {
                PerformCustomUpgradeValidation();
            }

            if (ValidationErrors.Count > 0)
            {
                if (showErrorMessageBox) ShowValidationError();

                return false;
            }

            if (ValidationWarnings.Count > 0)
            {
                if (showWarningsMessageBox)
                {
                    var result = ShowValidationWarning();
                    // Choosing Cancel calls the OnUserStoppedAtWarning hook before IsValid returns
                    // false.
                    if (!result)
                        this.OnUserStoppedAtWarning();
                    return result;
                }
                    

                return true;
            }

            return true;
        }

        protected virtual void OnUserStoppedAtWarning()
        {
        }

        protected virtual void PerformCustomValidation()
        {
        }

        protected virtual void PerformCustomUpgradeValidation()
        {
        }

        /// <summary>
        /// The busy indicator is hidden in finally, so it goes away even when action throws; the
        /// exception still reaches the caller.
        /// </summary>
        protected virtual void ExecuteLongOperation(Action action, string displayText = "")
        {
            try
            {
                InteractionService?.ShowBusyIndicator(displayText);
                action();
            }
            finally
            {
                InteractionService?.HideBusyIndicator();
            }
        }

        public void ValidateProperties(bool forInstall = true)
        {
            // Set before the events are raised so the indexer reports errors, and reset in finally
            // even if a handler throws.
            IsValidating = true;

            try
            {
                foreach (var propertyName in forInstall ? GetPropertiesForValidation() : GetPropertiesForUpgradeValidation())
                {
                    if (InteractionService == null)
                    {
                        RaisePropertyChanged(propertyName);
                    }
                    else
                    {
                        // PropertyChanged is raised through the interaction service's UI-thread
                        // runner.
                        InteractionService.RunOnUIThread(() => RaisePropertyChanged(propertyName));
                    }
                }
            }
            finally
            {
                IsValidating = false;
            }
        }

        /// <summary>
        /// Uses the interaction service's error dialog when there is one; otherwise it shows a
        /// Windows Forms box with the joined messages.
        /// </summary>
        private void ShowValidationError()
        {
            if (InteractionService == null)
            {
                System.Windows.Forms.MessageBox.Show(this.ValidationErrorsDisplayMessage);
            }
            else
            {
                InteractionService?.ShowMessageBox(() => this.ValidationErrorsDisplayMessage, DialogBoxType.Error, DialogBoxButtons.Ok);
            }
        }

        /// <summary>
        /// Falls back to a plain message box without InteractionService; returns whether the user accepted the warnings.
        /// </summary>
        private bool ShowValidationWarning()
            => InteractionService == null
                ? System.Windows.Forms.MessageBox.Show(this.ValidationWarningsDisplayMessage, string.Empty, System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK
                : InteractionService.ShowYesNoMessageBox(() => this.ValidationWarningsDisplayMessage, DialogBoxType.Warning, DialogBoxButtons.OkCancel);

        /// <summary>
        /// Selects every public property of the runtime type, inherited ones included, that has at
        /// least one ValidationAttribute.
        /// </summary>
        private IEnumerable<string> GetPropertiesForValidation() => GetType().GetProperties()
            .Where(pi => pi.GetCustomAttributes(true).OfType<ValidationAttribute>().Count() > 0)
            .Select(pi => pi.Name);

        /// <summary>
        /// Upgrade checks use a separate marker attribute, so a property can be checked at install,
        /// at upgrade, or at both.
        /// </summary>
        private IEnumerable<string> GetPropertiesForUpgradeValidation() => GetType().GetProperties()
            .Where(pi => pi.GetCustomAttributes(true).OfType<ValidateAtUpgrade>().Count() > 0)
            .Select(pi => pi.Name);
    }
}
