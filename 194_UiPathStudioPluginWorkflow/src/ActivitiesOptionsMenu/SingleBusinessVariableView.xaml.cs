/*
 * View model for one variable row in the variables dialog. It holds the row's name and the model
 * item for its value. At construction it registers three name rules: valid identifier, not empty,
 * and not a duplicate by the parent's check. Error changes are re-raised as IsValid and HasErrors
 * notifications, so bindings and the parent list can react. The parent calls ExecuteRules to
 * revalidate a row after another row changes.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using UiPath.Studio.App.Desktop.MVVM;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using ValidationResult = UiPath.Studio.App.Validation.ValidationResult;

namespace UiPath.Studio.Plugin.Workflow.ActivitiesOptionsMenu
{
    public class SingleBusinessVariableViewModel : NotifyDataErrorInfoImpl
    {
        private ModelItem _variableValue;
        private string _name;

        public SingleBusinessVariableViewModel(Func<string, SingleBusinessVariableViewModel, bool> isDuplicateNameFunc,ILanguageExtensions languageInterface)
        {
            var builder = new VariableNameValidationRuleBuilder<SingleBusinessVariableViewModel>(this, languageInterface);
            // The member name given here must match the dictionary key in GetPropertiesValues.
            // Otherwise every rule returns the internal-error result.
            builder.WithAllVariableRules(nameof(Name), isDuplicateNameFunc);
            foreach (var validationRule in builder.Build())
            {
                // Each rule is tied to Name and runs once immediately, which happens before any
                // object initializer has set Name.
                AddRule(validationRule, new List<string>{nameof(Name)}, executeImmediately: true);
            }

            // Raising these on every error change lets the parent's BindingList report an item
            // change.
            ErrorsChanged += (s, e) => OnPropertyChanged(nameof(IsValid));
            ErrorsChanged += (s, e) => OnPropertyChanged(nameof(HasErrors));
        }

        public ModelItem VariableValue
        {
            get => _variableValue;
            set
            {
                _variableValue = value;
                OnPropertyChanged(nameof(VariableValue));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
   
        /// <summary>
        /// This dictionary is the parameter set the name rules read from.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues()
        {
            return new Dictionary<string, object>()
            {
                {nameof(Name), Name},
            };
        }

        internal void ExecuteRules()
        {
            Validate();
        }
    }
}
