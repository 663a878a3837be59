/*
 * Backs the variables editor for one activity by copying the activity's variable collection into a
 * bindable list of row view models. The user can add and remove rows, and Save replaces the
 * activity's variables with string variables built from those rows. Each row checks its name
 * against the others through IsDuplicateName. List changes that add, remove or rename rows rerun
 * every row's rules and raise VariablesAreValid. Close detaches the list handlers when the editor
 * goes away.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shared.Activities;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ActivitiesOptionsMenu
{
    internal class BusinessVariablesViewModel : NotifyDataErrorInfoImpl
    {
        internal static readonly string DefaultVariableName = "NewVariable";
        private readonly ModelItem _activity;
        private readonly ModelItemActivity<string> _modelItemActivity;

        public BindingList<SingleBusinessVariableViewModel> Variables { get; set; } = new BindingList<SingleBusinessVariableViewModel>();

        public bool VariablesAreValid => Variables.All(x => x.IsValid);

        private readonly ILanguageExtensions _languageInterface = new VisualBasicLanguageExtensions();

        public BusinessVariablesViewModel(ModelItem activity)
        {
            _activity = activity;

            _modelItemActivity = new ModelItemActivity<string>(activity);

            InitializeVariablesFromActivity(activity);
            // Handlers are attached only after the initial load, so loading existing variables
            // does not trigger validation.
            Variables.ListChanged += Variables_ListChanged;
            Variables.AddingNew += Variables_AddingNew;
        }

        private void InitializeVariablesFromActivity(ModelItem activity)
        {
            var variables = activity?.GetVariableCollection();
            if (variables == null)
            {
                // Construction fails for a null activity or one whose variable collection comes
                // back null.
                throw new ArgumentException(strings.BusinessVariables_ActivityDoesNotSupportVariables);
            }

            if (variables.Count == 0)
            {
                return;
            }

            foreach (var variable in variables)
            {
                Variables.Add(BuildViewModelFromVariable(variable));
            }
        }

        public void Remove(object tag)
        {
            if (!(tag is SingleBusinessVariableViewModel singleBusinessVariableViewModel))
            {
                return;
            }

            Variables.Remove(singleBusinessVariableViewModel);
        }

        public void AddNewVariable()
        {
            // Names are compared ordinally, so case matters here, unlike the designer view model's
            // case-insensitive check.
            var newName = 
                Variables.GetUniqueStringIdentifier(
                    var => var.Name, 
                    DefaultVariableName,
                    StringComparison.Ordinal);
            var newItem = new SingleBusinessVariableViewModel(IsDuplicateName, _languageInterface)
            {
                Name = newName,
                VariableValue = _modelItemActivity.GetNewEmptyModelItem(),
            };

            Variables.Add(newItem);
        }

        public void Save()
        {
            var variableCollection = _activity.GetVariableCollection();
            // Save replaces rather than merges: the activity's collection is cleared and rebuilt
            // from the rows in list order, each row becoming a Variable<string>.
            variableCollection.Clear();

            foreach (var allVariable in Variables)
            {
                variableCollection.Add(new Variable<string>
                {
                    Name = allVariable.Name,
                    Default = allVariable.VariableValue.Properties["Value"]?.Value?.Properties["Expression"]?.ComputedValue as Activity<string>
                });
            }
        }

        public void Close()
        {
            Variables.ListChanged -= Variables_ListChanged;
            Variables.AddingNew -= Variables_AddingNew;
        }

        private SingleBusinessVariableViewModel BuildViewModelFromVariable(ModelItem variable)
        {
            var variableModel =
                new SingleBusinessVariableViewModel(IsDuplicateName, _languageInterface)
                {
                    Name = variable.Properties["Name"].Value.ToString(),
                    VariableValue = _modelItemActivity.ModelItemFromVariable(variable)
                };

            return variableModel;
        }

        private bool IsDuplicateName(string name, SingleBusinessVariableViewModel caller)
        {
            // Uses ordinal equality and skips the caller by reference; two rows both named A each
            // see the other, so both get the duplicate error.
            return Variables.Any(x => x.Name == name && x != caller);
        }

        private void Variables_AddingNew(object sender, AddingNewEventArgs e)
        {
            ValidateVariablesList();
        }

        private void Variables_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Edits to properties other than Name are ignored; a rename, add, remove or reset
            // reruns every row's rules, so a row that stopped clashing also loses its duplicate
            // error.
            if (e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor.Name != nameof(SingleBusinessVariableViewModel.Name))
            {
                return;
            }

            ValidateVariablesList();
        }

        private void ValidateVariablesList()
        {
            foreach (var variableViewModel in Variables)
            {
                variableViewModel.ExecuteRules();
            }
            // Raised after all rows are revalidated so a binding to VariablesAreValid reads the
            // fresh results.
            OnPropertyChanged(nameof(VariablesAreValid));
        }
    }
}
