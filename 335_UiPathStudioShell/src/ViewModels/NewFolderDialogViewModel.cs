/*
 * Backs a dialog that collects a new folder name under a fixed parent location and reports whether
 * that name passes validation. The constructor stores the location and the injected folder rules,
 * ties error changes to a refresh of OkEnabled, then registers two rule sets on FinalName. The
 * base class evaluates those rules against the trimmed values returned by GetPropertiesValues,
 * while FinalPath joins the location with the untrimmed name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Shared;
using UiPath.Studio.Contracts.Desktop;
using System.Windows;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Shell.ViewModels
{
    public class NewFolderDialogViewModel : NotifyDataErrorInfoImpl
    {
        private readonly NewFolderValidationRules _newFolderValidation;
        private string _finalName;

        public NewFolderDialogViewModel(string location, NewFolderValidationRules newFolderValidation)
        {
            _newFolderValidation = newFolderValidation;

            Location = location;
            // OkEnabled has no backing field and just reads IsValid, so a bound OK button only
            // re-reads it because every change in validation errors raises its change notification
            // here.
            this.ErrorsChanged += (sender, e) => OnPropertyChanged("OkEnabled");

            InitializeRules();
        }

        public string Location { get; }

        public string FinalName
        {
            get
            {
                return _finalName;
            }

            set
            {
                _finalName = value;
                OnPropertyChanged(() => FinalName);
            }
        }

        public string FinalPath
        {
            get
            {
                return Path.Combine(Location, FinalName);
            }
        }

        public bool OkEnabled
        {
            get { return IsValid; }
        }

        protected override IValidationResult DefaultResult => ValidationResult.EmptyResult;

        /// <summary>
        /// Rules see trimmed values, so a typed " Docs " is validated as "Docs", although FinalPath
        /// still combines the raw FinalName.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues()
        {
            return new Dictionary<string, object>
            {
                ["FinalName"] = FinalName?.Trim(),
                ["Location"] = Location?.Trim()
            };
        }

        private void InitializeRules()
        {
            AddRule(
                FileNameValidationRules.GetRules(nameof(FinalName)),
                new List<string> { "FinalName" },
                false);

            // This rule set receives both the name key and the location key, so it can read both
            // values from GetPropertiesValues; its errors are still reported against FinalName
            // only.
            AddRule(
                _newFolderValidation.WithArguments(nameof(FinalName), nameof(Location)),
                new List<string> { "FinalName" },
                false);
        }
    }
}
