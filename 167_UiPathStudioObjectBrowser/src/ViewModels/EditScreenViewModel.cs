/*
 * Dialog view model for adding or editing a screen. It supplies captions and name rules specific
 * to screens to the shared edit workflow. Through SetSelectionName, outside code can set the
 * selection that the indicate command depends on.
 */
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.ViewModels.Validation;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class EditScreenViewModel : EditObjectViewModelBase, IEditScreenViewModel
    {

        public EditScreenViewModel(
            ObjectModel model,
            LibrarySourceModel source,
            EditObjectViewModelBaseServices services)
            : base(model, source, services)
        {
            WindowTitle = IsNew ? LocalizationResources.Resources.AddScreenDialogHeading : LocalizationResources.Resources.EditScreenDialogHeading;
            DisplayTitle = IsNew ? LocalizationResources.Resources.AddScreenTitle : LocalizationResources.Resources.EditScreenTitle;
            Description = IsNew ? LocalizationResources.Resources.AddScreenDescription : LocalizationResources.Resources.EditScreenDescription;
            FinishButtonText = IsNew ? LocalizationResources.Resources.FinishCreateScreenButtonText : LocalizationResources.Resources.SaveButtonText;
            CancelButtonText = LocalizationResources.Resources.CancelButtonText;

            NameLabel = LocalizationResources.Resources.ScreenNameLabel;
        }

        /// <summary>
        /// The same three name checks as the other editors, with messages specific to screens.
        /// </summary>
        protected override void AddValidationRules()
        {
            AddRule(_validFact.GetObjectUniqueNameRule(nameof(Name), Model.Reference, Model.ParentRef, LocalizationResources.Resources.ObjectNameValidationMessage_Screen), new[] { nameof(Name) }, IsNew);
            AddRule(_validFact.GetObjectValidCharactersNameRule(nameof(Name), LocalizationResources.Resources.ObjectNameValidCharactersValidationMessage_Screen), new[] { nameof(Name) }, IsNew);
            AddRule(_validFact.GetObjectNameLengthRule(nameof(Name), LocalizationResources.Resources.ObjectNameLengthValidationMessage_Screen), new[] { nameof(Name) }, IsNew);
        }

        /// <summary>
        /// Writes the selection straight into the cloned Model, then makes the indicate command
        /// re-evaluate CanIndicate. CanIndicate checks the model's selection through the browser
        /// service.
        /// </summary>
        public void SetSelectionName(string selectionName)
        {
            Model.SelectionName = selectionName;
            // Without this call, the indicate button would keep its old enabled state after the
            // selection changes.
            IndicateCommand.RaiseCanExecuteChanged();
        }

        public delegate EditScreenViewModel Factory(ObjectModel model, LibrarySourceModel source);
    }
}
