/*
 * Edits the variables of an activity's variable collection as a list of row view models and writes
 * the whole list back on Save. Rows are loaded before the list handlers are attached, so the
 * initial load does not trigger list validation. After that, adding or removing a row, or renaming
 * one, revalidates every row. That matters because a rename can create or clear a duplicate on
 * another row. The window must call Close so the handlers are detached.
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

        /// <summary>
        /// Throws ArgumentException when the activity is null or exposes no variable collection.
        /// </summary>
        public BusinessVariablesViewModel(ModelItem activity)
        {
            _activity = activity;
            _modelItemActivity = new ModelItemActivity<string>(activity);
            InitializeVariablesFromActivity(activity);
            Variables.ListChanged += Variables_ListChanged;
            Variables.AddingNew += Variables_AddingNew;
        }

        /// <summary>
        /// True for an empty list, since All over no rows succeeds.
        /// </summary>
        public bool VariablesAreValid => Variables.All(x => x.IsValid);

        public BindingList<SingleBusinessVariableViewModel> Variables { get; set; } = new BindingList<SingleBusinessVariableViewModel>();

        /// <summary>
        /// Every row shares this instance, which performs the Visual Basic identifier checks for
        /// names.
        /// </summary>
        private readonly ILanguageExtensions _languageInterface = new VisualBasicLanguageExtensions();

        private void InitializeVariablesFromActivity(ModelItem activity)
        {
            var modelItemCollection = activity?.GetVariableCollection();
            if (modelItemCollection == null)
            {
                throw new ArgumentException(strings.BusinessVariables_ActivityDoesNotSupportVariables);
            }

            if (modelItemCollection.Count == 0)
            {
                return;
            }

            foreach (var variable in modelItemCollection)
            {
                Variables.Add(BuildViewModelFromVariable(variable));
            }
        }

        public void Remove(object tag)
        {
            if (!(tag is SingleBusinessVariableViewModel variableViewModel))
            {
                return;
            }

            Variables.Remove(variableViewModel);
        }

        public void AddNewVariable()
        {   
            // Name comes from GetUniqueStringIdentifier seeded with the default name. Adding the
            // row raises ListChanged with ItemAdded, which revalidates the list.
            Variables.Add(new SingleBusinessVariableViewModel(IsDuplicateName,_languageInterface)
            {
                Name = Variables.GetUniqueStringIdentifier(x => x.Name, DefaultVariableName),
                VariableValue = _modelItemActivity.GetNewEmptyModelItem()
            });
        }

        public void Save()
        {
            // Existing entries are replaced rather than updated, and the new variables keep the
            // list's row order.
            var modelItemCollection = _activity.GetVariableCollection();

            //remove all the existing  variables (working with existing ones breaks stuff in weird ways,...)
            modelItemCollection.Clear();

            foreach (var variableViewModel in Variables)
            {
                // Default is null when any step of the Value to Expression path is missing or its
                // computed value is not an Activity<string>. The variable is then saved without a
                // default.
                modelItemCollection.Add(new Variable<string>()
                {
                    Name = variableViewModel.Name,
                    Default = variableViewModel.VariableValue.Properties["Value"]?.Value?.Properties["Expression"]?.ComputedValue as Activity<string>
                });
            }
        }

        /// <summary>
        /// Detaches the handlers attached in the constructor.
        /// </summary>
        public void Close()
        {
            Variables.ListChanged -= Variables_ListChanged;
            Variables.AddingNew -= Variables_AddingNew;
        }

        private SingleBusinessVariableViewModel BuildViewModelFromVariable(ModelItem variable)
        {
            return new SingleBusinessVariableViewModel(IsDuplicateName,_languageInterface)
            {
                Name = variable.Properties["Name"].Value.ToString(),
                VariableValue = _modelItemActivity.ModelItemFromVariable(variable)
            };
        }

        /// <summary>
        /// Excludes the calling row by reference so a row never counts as its own duplicate. The
        /// comparison is an exact, case-sensitive match, so "a" and "A" are not duplicates here.
        /// </summary>
        private bool IsDuplicateName(string name, SingleBusinessVariableViewModel caller)
        {
            return Variables.Any(x => x.Name == name && x != caller);
        }

        private void Variables_AddingNew(object sender, AddingNewEventArgs e)
        {
            ValidateVariablesList();
        }

        private void Variables_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Item changes other than a rename are ignored. This includes the IsValid and
            // HasErrors notifications that validation itself raises, so revalidating does not set
            // off another revalidation.
            if (e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor.Name != nameof(SingleBusinessVariableViewModel.Name))
            {
                return;
            }

            // Example: two rows named "x" both show a duplicate error. Renaming the second to "y"
            // revalidates both rows, so the first row's error clears as well.
            ValidateVariablesList();
        }
 
        private void ValidateVariablesList()
        {
            foreach (var variable in Variables)
            {
                variable.ExecuteRules();
            }

            // Tells bindings to re-read the aggregate flag once every row has been checked.
            OnPropertyChanged(nameof(VariablesAreValid));
        }
    }
}
