/*
 * Holds the state of the new-folder dialog: a fixed target Location, the user-typed FinalName, and
 * FinalPath and OkEnabled for binding. Validation rules on FinalName are registered at
 * construction. Each change in validation errors raises PropertyChanged for OkEnabled so the OK
 * button follows IsValid.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.IO;
using UiPath.Studio.App.Validation;

namespace UiPath.Studio.App.Desktop.ViewModels
{
    public class NewFolderDialogViewModel : NotifyDataErrorInfoImpl
    {
        private readonly NewFolderValidationRules _newFolderValidation;
        private string _finalName;

        public NewFolderDialogViewModel(string location, NewFolderValidationRules newFolderValidation)
        {
            _newFolderValidation = newFolderValidation;
            Location = location;

            // OkEnabled is computed from IsValid and raises nothing itself; without this handler a
            // bound button would not refresh when errors appear or clear.
            ErrorsChanged += (sender, e) => OnPropertyChanged(nameof(OkEnabled));

            InitializeRules();
        }

        public string Location { get; }

        public string FinalName
        {
            get => _finalName;
            set
            {
                _finalName = value;
                OnPropertyChanged(() => FinalName);
            }
        }
        
        /// <summary>
        /// Example: Location "C:\Proj" and FinalName "Data" give "C:\Proj\Data".
        /// </summary>
        public string FinalPath => Path.Combine(Location, FinalName);

        public bool OkEnabled => IsValid;

        protected override IValidationResult DefaultResult => ValidationResult.EmptyResult;

        /// <summary>
        /// Values handed to validation by property name; both are trimmed, and a null stays null
        /// through the ?. operator.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues()
        {
            return new Dictionary<string, object>
            {
                { nameof(FinalName), FinalName?.Trim() },
                { nameof(Location), Location?.Trim() }
            };
        }

        /// <summary>
        /// Both rule sets are attached to FinalName, so errors from the generic file-name rules and
        /// from the folder rules both show on that field.
        /// </summary>
        private void InitializeRules()
        {
            AddRule(
                FileNameValidationRules.GetRules(nameof(FinalName)),
                new List<string> { nameof(FinalName) });
            
            // Receives the names of the two properties whose values GetPropertiesValues supplies,
            // plus a null third argument.
            AddRule(
                _newFolderValidation.WithArguments(nameof(FinalName), nameof(Location), null),
                new List<string> { nameof(FinalName) });
        }
    }
}
