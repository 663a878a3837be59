/*
 * Backs the new project dialog. It holds the entered name and checks it with file-name rules
 * registered in the constructor. OkEnabled mirrors the validation state, and the rules see the
 * name with its surrounding spaces trimmed.
 */
using System;
using System.Collections.Generic;

using UiPath.Studio.App.Validation;
using UiPath.Studio.Solutions.LocalizationResources;

namespace UiPath.Studio.Solutions.ViewModels
{
    public class NewProjectDialogViewModel : NotifyDataErrorInfoImpl
    {
        private string _name;

        public NewProjectDialogViewModel()
        {
            _name = string.Empty;

            AddRule(FileNameValidationRules.GetRules("Name", strings.NewProjectDialog_Name),
                new List<string> { "Name" }, new List<string> { "Name" });

            // OkEnabled is computed from IsValid and has no setter of its own, so without this
            // handler bindings would never see it change.
            ErrorsChanged += (_, _) =>
            {
                OnPropertyChanged(nameof(OkEnabled));
            };
        }

        public string Name
        {
            get => _name;
            set => SetIfChanged(value, ref _name);
        }

        public bool OkEnabled => IsValid;

        protected override IValidationResult DefaultResult => ValidationResult.EmptyResult;

        protected override Dictionary<string, object> GetPropertiesValues() =>
            new() { { nameof(Name), Name.Trim() } };
    }
}
