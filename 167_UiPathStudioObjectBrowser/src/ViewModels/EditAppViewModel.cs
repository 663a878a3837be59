/*
 * Dialog view model for adding or editing an application. On top of the shared edit workflow it
 * adds captions, name rules and a choice of object selection. At construction it asks the browser
 * service for the available selections and seeds SelectionName from the model, falling back to the
 * first available selection. Setting SelectionName later writes through to the cloned Model, so
 * Save persists it. The selection picker is enabled only for new applications that have more than
 * one choice.
 */
using System.Linq;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.ViewModels.Validation;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class EditAppViewModel : EditObjectViewModelBase
    {
        private string _selectionName;

        public EditAppViewModel(
            ObjectModel model,
            LibrarySourceModel source,
            EditObjectViewModelBaseServices services)
            : base(model, source, services)
        {
            WindowTitle = IsNew ? LocalizationResources.Resources.AddApplicationDialogHeading : LocalizationResources.Resources.EditApplicationDialogHeading;
            DisplayTitle = IsNew ? LocalizationResources.Resources.AddApplicationTitle : LocalizationResources.Resources.EditApplicationTitle;
            Description = IsNew ? LocalizationResources.Resources.AddApplicationDescription : LocalizationResources.Resources.EditApplicationDescription;
            FinishButtonText = IsNew ? LocalizationResources.Resources.FinishCreateAppButtonText : LocalizationResources.Resources.SaveButtonText;
            CancelButtonText = LocalizationResources.Resources.CancelButtonText;

            NameLabel = LocalizationResources.Resources.ApplicationName;
            AvailableSelections = _browserService.GetAvailableObjectSelections();
            // Example: a null model.SelectionName with selections [A, B] gives A, while a null or
            // empty array gives null. Assigning through the setter also copies the value into
            // Model.
            SelectionName = model.SelectionName ?? AvailableSelections?.FirstOrDefault()?.SelectionName;
        }

        protected override void AddValidationRules()
        {
            AddRule(_validFact.GetObjectUniqueNameRule(nameof(Name), Model.Reference, Model.ParentRef, LocalizationResources.Resources.ObjectNameValidationMessage_ApplicationName), new[] { nameof(Name) }, IsNew);
            AddRule(_validFact.GetObjectValidCharactersNameRule(nameof(Name), LocalizationResources.Resources.ObjectNameValidCharactersValidationMessage_ApplicationName), new[] { nameof(Name) }, IsNew);
            AddRule(_validFact.GetObjectNameLengthRule(nameof(Name), LocalizationResources.Resources.ObjectNameLengthValidationMessage_ApplicationName), new[] { nameof(Name) }, IsNew);
        }

        public string SelectionName
        {
            get { return _selectionName; }
            set
            {
                // Model is updated only when SetIfChanged reports that the value actually changed.
                if (SetIfChanged(value, ref _selectionName))
                {
                    Model.SelectionName = value;
                }
            }
        }

        public ObjectSelection[] AvailableSelections { get; set; }

        /// <summary>
        /// A null AvailableSelections makes the lifted comparison false. Editing an existing
        /// application, or having a single choice, therefore keeps the picker disabled.
        /// </summary>
        public bool IsSelectionEnabled => IsNew && AvailableSelections?.Length > 1;

        public delegate EditAppViewModel Factory(
            ObjectModel model,
            LibrarySourceModel source);
    }
}
