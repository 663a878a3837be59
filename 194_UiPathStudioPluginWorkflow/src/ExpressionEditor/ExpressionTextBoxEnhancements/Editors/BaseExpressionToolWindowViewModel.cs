/*
 * Base view model for expression tool windows. It registers itself as its own validation rule over
 * the properties that subclasses add. It raises IsValid changes whenever errors change, and gives
 * default OK and cancel hooks that the tool window calls.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UiPath.Studio.App.Validation;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors
{
    public abstract class BaseExpressionToolWindowViewModel : NotifyDataErrorInfoImpl, IValidationRule
    {
        private string _errorMessage;
        private string _editorTitle;

        public string EditorTitle
        {
            get
            {
                return _editorTitle;
            }
            set
            {
                _editorTitle = value;
                OnPropertyChanged();
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                OnPropertyChanged();
                // HasError is derived from this field, so it is notified here too.
                OnPropertyChanged(nameof(HasError));
                
            }
        }
        
        /// <summary>
        /// Any non-null message counts as an error, an empty string included.
        /// </summary>
        public bool HasError => _errorMessage != null;

        public BaseExpressionToolWindowViewModel()
        {
            // GetPropertiesValues calls the virtual AddValidationProperties from inside this base
            // constructor. Overrides therefore run before the subclass constructor body has set
            // its fields.
            this.AddRule(this, GetPropertiesValues().Keys, withPriority: true);

            ErrorsChanged += (s, e) =>
            {
                OnPropertyChanged(nameof(IsValid));
            };
        }

        /// <summary>
        /// Returns whether the window may close. Validation runs first so that IsValid is current.
        /// </summary>
        public virtual bool OnConfirmed()
        {
            Validate();
            return IsValid;
        }

        public virtual bool OnCancelOrClose()
        {
            return true;
        }

        /// <summary>
        /// Default rule always succeeds; subclasses override it to add checks.
        /// </summary>
        public virtual IValidationResult ApplyRule(Dictionary<string, object> propertiesValues)
        {
            return new ValidationResult(ValidationStatus.Success);
        }

        protected virtual void AddValidationProperties(Dictionary<string, object> properties)
        {
        }

        /// <summary>
        /// Sealed, so subclasses can only add entries through AddValidationProperties.
        /// </summary>
        protected sealed override Dictionary<string, object> GetPropertiesValues()
        {
            var p = new Dictionary<string, object>();
            AddValidationProperties(p);
            return p;
        }
    }
}
