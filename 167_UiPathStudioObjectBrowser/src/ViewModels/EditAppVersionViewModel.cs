/*
 * Dialog view model for adding or editing an application version. It reuses the shared edit
 * workflow of the base class and only supplies captions and name validation rules for versions.
 * The constructor chooses the add or edit texts from IsNew, which the base sets from whether the
 * incoming model already has a reference.
 */
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.ViewModels.Validation;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class EditAppVersionViewModel : EditObjectViewModelBase
    {
        public EditAppVersionViewModel(
            ObjectModel model,
            LibrarySourceModel source,
            EditObjectViewModelBaseServices services)
            : base(model, source, services)
        {
            WindowTitle = IsNew ? LocalizationResources.Resources.AddVersionDialogHeading : LocalizationResources.Resources.EditVersionDialogHeading;
            DisplayTitle = IsNew ? LocalizationResources.Resources.AddVersionTitle : LocalizationResources.Resources.EditVersionTitle;
            Description = IsNew ? LocalizationResources.Resources.AddVersionDescription : LocalizationResources.Resources.EditVersionDescription;
            FinishButtonText = IsNew ? LocalizationResources.Resources.FinishCreateVersionButtonText: LocalizationResources.Resources.SaveButtonText;
            CancelButtonText = LocalizationResources.Resources.CancelButtonText;

            NameLabel = LocalizationResources.Resources.VersionName;
        }

        /// <summary>
        /// Registers three checks on Name: uniqueness under the parent, allowed characters and
        /// length, each with a message specific to versions. IsNew is passed as the last AddRule
        /// argument for every rule, and its effect depends on the base validation code.
        /// </summary>
        protected override void AddValidationRules()
        {
            AddRule(_validFact.GetObjectUniqueNameRule(nameof(Name), Model.Reference, Model.ParentRef, LocalizationResources.Resources.ObjectNameValidationMessage_ApplicationVersion), new[] { nameof(Name) }, IsNew);
            AddRule(_validFact.GetObjectValidCharactersNameRule(nameof(Name), LocalizationResources.Resources.ObjectNameValidCharactersValidationMessage_ApplicationVersion), new[] { nameof(Name) }, IsNew);
            AddRule(_validFact.GetObjectNameLengthRule(nameof(Name), LocalizationResources.Resources.ObjectNameLengthValidationMessage_ApplicationVersion), new[] { nameof(Name) }, IsNew);
        }

        /// <summary>
        /// The factory signature leaves out the services argument, so whoever builds the delegate
        /// must supply it.
        /// </summary>
        public delegate EditAppVersionViewModel Factory(ObjectModel model, LibrarySourceModel source);
    }
}
