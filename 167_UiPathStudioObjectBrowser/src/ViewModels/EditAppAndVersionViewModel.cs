/*
 * Edits an application together with one of its versions, with its own titles and button texts
 * depending on whether the application is new. Save stores the application through the base class
 * first, then gives the version that application's reference as its parent and saves it, keeping
 * the returned object. Name and VersionName each have uniqueness, character and length rules, and
 * their current values come from GetPropertiesValues. SelectionName writes through to the
 * application model, defaulting to the first available selection when the model has none.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Validation;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class EditAppAndVersionViewModel : EditObjectViewModelBase, IEditAppAndVersionViewModel
    {
        private string _selectionName;        

        public EditAppAndVersionViewModel(
            ObjectModel model,
            ObjectModel version,
            LibrarySourceModel source,
            EditObjectViewModelBaseServices services)
            : base(model, source, services)
        {
            WindowTitle = IsNew ? LocalizationResources.Resources.AddApplicationDialogHeading : LocalizationResources.Resources.EditApplicationDialogHeading;
            DisplayTitle = IsNew ? LocalizationResources.Resources.AddApplicationTitle : LocalizationResources.Resources.EditApplicationTitle;
            Description = IsNew ? LocalizationResources.Resources.AddApplicationDescription : LocalizationResources.Resources.EditApplicationDescription;
            FinishButtonText = IsNew ? LocalizationResources.Resources.FinishCreateAppButtonText : LocalizationResources.Resources.SaveButtonText;
            CancelButtonText = LocalizationResources.Resources.CancelButtonText;
            
            // Version holds whatever Clone returns rather than the object passed in, and
            // VersionName edits go to it.
            Version = version.Clone();
            NameLabel = LocalizationResources.Resources.ApplicationName;
            AvailableSelections = _browserService.GetAvailableObjectSelections();
            // Ends up null when the model has no selection name and the available list is null or
            // empty.
            SelectionName = model.SelectionName ?? AvailableSelections?.FirstOrDefault()?.SelectionName;
        }

        public delegate EditAppAndVersionViewModel Factory(ObjectModel model, ObjectModel version, LibrarySourceModel source);

        public ObjectModel Version { get; protected set; }

        public string VersionName
        {
            get => Version?.Name;
            set
            {
                Version.Name = value;
                OnPropertyChanged(nameof(VersionName));
            }
        }

        public override async Task Save()
        {
            await base.Save();

            VersionName = VersionName?.Trim();

            // The application is saved before its version, so it needs a valid reference if it's new
            Version.ParentRef = Model.Reference;
            // Version is replaced by the object the save returns, so its reference is the stored
            // one.
            Version = await Save(Version);
        }

        protected override void AddValidationRules()
        {
            // Passing IsNew == false registers every rule with isValid false for a new application
            // and true for an existing one.
            AddRule(_validFact.GetObjectUniqueNameRule(nameof(Name), Model.Reference, Model.ParentRef,
                    LocalizationResources.Resources.ObjectNameValidationMessage_ApplicationName),
                nameof(Name), isValid: IsNew == false);

            AddRule(_validFact.GetObjectValidCharactersNameRule(nameof(Name),
                    LocalizationResources.Resources.ObjectNameValidCharactersValidationMessage_ApplicationName),
                nameof(Name), isValid: IsNew == false);

            AddRule(_validFact.GetObjectNameLengthRule(nameof(Name),
                    LocalizationResources.Resources.ObjectNameLengthValidationMessage_ApplicationName),
                nameof(Name), isValid: IsNew == false);

            // The version rule takes Version's reference and parent through null-conditionals, so
            // a null Version passes nulls.
            AddRule(_validFact.GetObjectUniqueNameRule(nameof(VersionName), Version?.Reference, Version?.ParentRef,
                    LocalizationResources.Resources.ObjectNameValidationMessage_ApplicationVersion),
                nameof(VersionName), isValid: IsNew == false);

            AddRule(_validFact.GetObjectValidCharactersNameRule(nameof(VersionName),
                    LocalizationResources.Resources.ObjectNameValidCharactersValidationMessage_ApplicationVersion),
                nameof(VersionName), isValid: IsNew == false);

            AddRule(_validFact.GetObjectNameLengthRule(nameof(VersionName),
                    LocalizationResources.Resources.ObjectNameLengthValidationMessage_ApplicationVersion),
                nameof(VersionName), isValid: IsNew == false);

        }

        /// <summary>
        /// The keys match the property names the rules were registered under.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues()
        {
            return new Dictionary<string, object>
            {
                {nameof(Name), Name},
                {nameof(VersionName), VersionName}
            };
        }


        public string SelectionName
        {
            get => _selectionName;
            set
            {
                // The model is updated only when the value really changes.
                if (SetIfChanged(value, ref _selectionName))
                {
                    Model.SelectionName = value;
                }
            }
        }

        public ObjectSelection[] AvailableSelections { get; set; }

        /// <summary>
        /// A choice is offered only when creating an application with more than one available
        /// selection; a null list gives false.
        /// </summary>
        public bool IsSelectionEnabled => IsNew && AvailableSelections?.Length > 1;
    }
}
