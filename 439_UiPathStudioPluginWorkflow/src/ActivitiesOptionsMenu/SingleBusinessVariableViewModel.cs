/*
 * One row of the variables editor, holding a name and a ModelItem for its value. The constructor
 * registers the builder's name rules on Name, and the duplicate check is delegated to the owning
 * list's function. The rules read the name through GetPropertiesValues. Any change to the error
 * set raises IsValid and HasErrors so bound controls refresh.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ActivitiesOptionsMenu
{
    public class SingleBusinessVariableViewModel : NotifyDataErrorInfoImpl
    {
        public SingleBusinessVariableViewModel(Func<string, SingleBusinessVariableViewModel, bool> isDuplicateNameFunc, ILanguageExtensions languageInterface)
        {
            var variableNameValidationRuleBuilder = new VariableNameValidationRuleBuilder<SingleBusinessVariableViewModel>(this, languageInterface);
            foreach (var validationRule in variableNameValidationRuleBuilder.WithAllVariableRules(nameof(Name), isDuplicateNameFunc).Build())
            {
                AddRule(validationRule, new List<string> { nameof(Name) }, true);
            }

            ErrorsChanged += (s, e) => OnPropertyChanged(nameof(IsValid));
            ErrorsChanged += (s, e) => OnPropertyChanged(nameof(HasErrors));
        }

        private ModelItem _variableValue;
        public ModelItem VariableValue
        {
            get
            {
                return _variableValue;
            }
            set
            {
                _variableValue = value;
                OnPropertyChanged(nameof(VariableValue));
            }
        }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Only Name is handed to the rules, so VariableValue is not validated by this class.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues()
        {
            return new Dictionary<string, object>
            {
                { nameof(Name), Name }
            };
        }

        /// <summary>
        /// Lets the owning list recheck this row when another row's name changes, since the
        /// duplicate rule depends on the other rows.
        /// </summary>
        internal void ExecuteRules()
        {
            Validate();
        }
    }
}
