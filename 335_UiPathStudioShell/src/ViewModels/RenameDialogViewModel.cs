/*
 * Backs a rename dialog for an existing path. The constructor splits the path into its parent
 * folder and initial name, optionally separating the extension so the user edits only the stem. It
 * then seeds FinalName with that initial name. FinalPath recombines the trimmed folder, the
 * trimmed name and the stored extension. Validation of FinalName runs through the base class, and
 * OkEnabled is refreshed whenever the errors change.
 */
using UiPath.Studio.App.Validation;
using System.Collections.Generic;
using UiPath.Studio.Shared;
using System;
using System.IO;

namespace UiPath.Studio.Shell.ViewModels
{
    public class RenameDialogViewModel : NotifyDataErrorInfoImpl
    {
        private string _finalName;

        public string InitialName { get; }

        public string Location { get; }

        public string Extension { get; }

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
                // For example, Location "C:\p", FinalName " Flow " and Extension ".xaml" give
                // "C:\p\Flow.xaml"; a null Extension adds nothing to the name.
                return Path.Combine(Location?.Trim(), FinalName?.Trim() + Extension);
            }
        }


        public string InfoText { get; set; }

        public bool OkEnabled
        {
            get { return IsValid; }
        }

        /// <summary>
        /// For example, "C:\p\Main.xaml" with removeExtension true gives InitialName "Main",
        /// Extension ".xaml" and Location "C:\p". With removeExtension false it gives InitialName
        /// "Main.xaml" and leaves Extension null.
        /// </summary>
        public RenameDialogViewModel(string location, bool removeExtension)
        {
            if (removeExtension)
            {
                InitialName = Path.GetFileNameWithoutExtension(location);
                Extension = Path.GetExtension(location);
            }
            else
            {
                InitialName = Path.GetFileName(location);
            }
            FinalName = InitialName;
            Location = Directory.GetParent(location).ToString();

            // OkEnabled only reads IsValid, so this handler is what tells bindings to re-read it
            // after validation results change.
            ErrorsChanged += (sender, e) => OnPropertyChanged("OkEnabled");

            InitializeRules();
        }
        protected override IValidationResult DefaultResult => ValidationResult.EmptyResult;

        /// <summary>
        /// These four keys are the ones the file behavior's rename rule is built against; FinalName
        /// is passed untrimmed while Location and Extension are trimmed.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues()
        {
            return new Dictionary<string, object>
            {
                ["FinalName"] = FinalName,
                ["Location"] = Location?.Trim(),
                ["Extension"] = Extension?.Trim(),
                ["InitialName"] = InitialName
            };
        }

        private void InitializeRules()
        {
            AddRule(
                FileNameValidationRules.GetRules(nameof(FinalName)),
                new List<string> { nameof(FinalName) },
                false);
        }
    }
}
