/*
 * View model for the new business project dialog: it holds the display texts, the project Name and
 * Location, and a nested WorkbookOptionsViewModel built from the same options. Validation has two
 * layers. Rules registered with the base class check Name and Location, and the nested view model
 * keeps its own errors; IsValid is true only when both pass. SelectFolderCommand opens a folder
 * picker and writes the chosen path back into Location, which re-runs the rules that depend on it.
 */
using System.ComponentModel;
using UiPath.Studio.App.Desktop.MVVM.Commands;

using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.ViewModels;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.NewItemWizard
{
    internal class NewBusinessProjectViewModel : NotifyDataErrorInfoImpl
    {
        /// <summary>
        /// Lets a caller create the view model from a BusinessWorkbookOptions alone; whatever
        /// implements the delegate must supply the other constructor arguments.
        /// </summary>
        public delegate NewBusinessProjectViewModel Factory(BusinessWorkbookOptions options);

        public Command SelectFolderCommand { get; }

        public WorkbookOptionsViewModel WorkbookOptions { get; }

        private readonly IDialogService _dialogService;
        private readonly IExtendedFileSystem _fileSystem;
        private string _title;
        private string _description;
        private string _projectDescription;
        private string _templateDescription;
        private string _location;
        private string _name;
       
        public string Title
        {
            get => _title;
            set => SetIfChanged(value, ref _title);
        }

        public string Description
        {
            get => _description;
            set => SetIfChanged(value, ref _description);
        }

        public string ProjectDescription
        {
            get => _projectDescription;
            set => SetIfChanged(value, ref _projectDescription);
        }

        public string TemplateDescription
        {
            get => _templateDescription;
            set => SetIfChanged(value, ref _templateDescription);
        }
        
        public string Location
        {
            get => _location;
            set => SetIfChanged(value, ref _location);
        }

        public string Name
        {
            get => _name;
            set => SetIfChanged(value, ref _name);
        }
        
        /// <summary>
        /// Combines the base rule results with the nested workbook options, so an error on either
        /// side makes the whole dialog invalid.
        /// </summary>
        public override bool IsValid => base.IsValid && WorkbookOptions.IsValid;
        
        public NewBusinessProjectViewModel(IDialogService dialogService, 
                                           IExtendedFileSystem fileSystem,
                                           NewProjectValidationRules newProjectValidationRules,
                                           PathValidationRules locationValidation,
                                           BusinessWorkbookOptions options)
        {
            _dialogService = dialogService;
            _fileSystem = fileSystem;

            WorkbookOptions = new WorkbookOptionsViewModel(dialogService, fileSystem,options);

            // Both ErrorsChanged subscriptions raise PropertyChanged for IsValid, because IsValid
            // is computed and would not otherwise notify bindings when errors appear or clear on
            // either side.
            ErrorsChanged += (s, e) => OnPropertyChanged(nameof(IsValid));
            WorkbookOptions.ErrorsChanged += (s, e) => OnPropertyChanged(nameof(IsValid));
            InitializeRules(newProjectValidationRules, locationValidation);

            SelectFolderCommand = new Command(SelectFolderExecute);
        }

        private void InitializeRules(NewProjectValidationRules newProjectValidationRules, PathValidationRules locationValidation)
        {
            // The project rule takes both Name and Location as arguments and is attached to both
            // properties, with Name alone in the last list, so changing either property re-checks
            // the name.
            var nameDependentValidation = newProjectValidationRules.WithArguments(nameof(Name), nameof(Location));
            AddRule(nameDependentValidation, new List<string> { nameof(Name), nameof(Location) }, new List<string> { nameof(Name) });
            // The file-name and path rules are registered with isWarning set to true, unlike the
            // combined project rule above.
            AddRule(FileNameValidationRules.GetRules(nameof(Name)), new List<string> { nameof(Name) }, isWarning: true);
            AddRule(locationValidation.WithArguments(nameof(Location)), new List<string> { nameof(Location) }, isWarning: true);
        }

        private void SelectFolderExecute()
        {
            string location = _location;
            // The current Location is the dialog's starting selection, and the out argument
            // overwrites the local copy. Only a true result updates Location; any other result
            // leaves it unchanged.
            if (true == _dialogService.ShowSelectFolderDialog(rootFolder: null, selectionPath: location, out location))
            {
                Location = location;
            }
        }

        /// <summary>
        /// Supplies the values the rules check, trimmed first, so " MyProj " is validated as
        /// "MyProj" while the property keeps its spaces; null stays null.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues()
        {
            return new Dictionary<string, object>{
                    {nameof(Name), Name?.Trim() },
                    {nameof(Location), Location?.Trim() }};
        }
    }
}
