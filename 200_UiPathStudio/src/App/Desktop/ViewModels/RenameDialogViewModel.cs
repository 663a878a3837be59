/*
 * Holds the state of the rename dialog. The constructor splits the full path into the parent
 * folder as Location and the current name as InitialName; when removeExtension is set, the
 * extension is split off into Extension so the user edits only the base name. FinalPath puts the
 * extension back on. Example: "C:\Proj\Main.xaml" with removeExtension gives Location "C:\Proj",
 * InitialName "Main" and Extension ".xaml"; typing "Start" yields "C:\Proj\Start.xaml". OkEnabled
 * is refreshed on each error change, as in the new-folder dialog.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.IO;
using UiPath.Studio.App.Validation;

namespace UiPath.Studio.App.Desktop.ViewModels
{
    public class RenameDialogViewModel : NotifyDataErrorInfoImpl
    {
        private string _finalName;

        public RenameDialogViewModel(string location, bool removeExtension)
        {
            // Without extension removal, Extension stays null and FinalPath appends nothing after
            // the name.
            if (removeExtension)
            {
                InitialName = Path.GetFileNameWithoutExtension(location);
                Extension = Path.GetExtension(location);
            }
            else
                InitialName = Path.GetFileName(location);

            // Prefills the field with the current name; this happens before the rules are added
            // and before the ErrorsChanged subscription.
            FinalName = InitialName;
            // Directory.GetParent yields a DirectoryInfo, and ToString gives its path.
            Location = Directory.GetParent(location).ToString();

            ErrorsChanged += (sender, e) => OnPropertyChanged(nameof(OkEnabled));

            InitializeRules();
        }

        public string InitialName { get; }

        public string Location { get; }

        public string Extension { get; }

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
        /// Location and name are trimmed before joining, and the extension is appended directly
        /// after the trimmed name.
        /// </summary>
        public string FinalPath => Path.Combine(Location?.Trim(), FinalName?.Trim() + Extension);

        /// <summary>
        /// Plain auto-property; unlike FinalName it raises no change notification.
        /// </summary>
        public string InfoText { get; set; }

        public bool OkEnabled => IsValid;

        protected override IValidationResult DefaultResult => ValidationResult.EmptyResult;

        /// <summary>
        /// Unlike the new-folder dialog, FinalName is passed untrimmed here; Extension and
        /// InitialName are also exposed to validation by name.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues()
        {
            return new Dictionary<string, object>
            {
                { nameof(FinalName), FinalName },
                { nameof(Location), Location?.Trim() },
                { nameof(Extension), Extension?.Trim() },
                { nameof(InitialName), InitialName }
            };
        }

        /// <summary>
        /// Only the generic file-name rules apply; no rule is attached to Location or Extension.
        /// </summary>
        private void InitializeRules()
        {
            AddRule(
                FileNameValidationRules.GetRules(nameof(FinalName)),
                new List<string> { nameof(FinalName) });
        }
    }
}
