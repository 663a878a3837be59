/*
 * Dialog view model for creating or editing a UI element, which adds a choice of taxonomy type to
 * the shared edit workflow. The constructor loads the taxonomy types from the browser service and
 * wraps each one in an ObjectTypeViewModel. It preselects the model's taxonomy type or, when that
 * is null, its plain Type. The chosen value stays on the view model until Save copies it into
 * Model just before the base save runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.ViewModels.Validation;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class EditElementViewModel : EditObjectViewModelBase
    {
        private string _taxonomyType;

        public List<ObjectTypeViewModel> TaxonomyTypes { get; }

        public EditElementViewModel(ObjectModel model, LibrarySourceModel source, EditObjectViewModelBaseServices services)
            : base(model, source, services)
        {
            WindowTitle = IsNew ? Resources.CreateUiElementDialogHeading : Resources.EditUiElementDialogHeading;
            DisplayTitle = IsNew ? Resources.CreateUiElementDialogTitle : Resources.EditUiElementDialogTitle;
            Description = IsNew ? Resources.CreateUiElementDescription : Resources.EditUiElementDescription;
            // Unlike the other editors, the finish text is the same for creating and editing.
            FinishButtonText = Resources.SaveButtonText;
            CancelButtonText = Resources.CancelButtonText;

            NameLabel = Resources.UiElementNameLabel;

            TaxonomyType = Model.TaxonomyType ?? Model.Type;
            // TaxonomyTypes is get-only and raises no notification of its own, so the explicit
            // OnPropertyChanged below tells bindings that the list is now filled.
            TaxonomyTypes = _browserService.GetTaxonomyTypes().Select(a => new ObjectTypeViewModel(a)).ToList();
            OnPropertyChanged(nameof(TaxonomyTypes));
        }

        protected override void AddValidationRules()
        {
            AddRule(_validFact.GetObjectUniqueNameRule(nameof(Name), Model.Reference, Model.ParentRef, LocalizationResources.Resources.ObjectNameValidationMessage_UIElement), new[] { nameof(Name) }, IsNew);
            AddRule(_validFact.GetObjectValidCharactersNameRule(nameof(Name), LocalizationResources.Resources.ObjectNameValidCharactersValidationMessage_UIElement), new[] { nameof(Name) }, IsNew);
            AddRule(_validFact.GetObjectNameLengthRule(nameof(Name), LocalizationResources.Resources.ObjectNameLengthValidationMessage_UIElement), new[] { nameof(Name) }, IsNew);
        }

        public string TaxonomyType
        {
            get { return _taxonomyType; }
            set { SetIfChanged(value, ref _taxonomyType); }
        }

        public override Task Save()
        {
            // A blank or whitespace choice falls back to "Element". The value must be written
            // before base.Save, which persists Model.
            Model.TaxonomyType = string.IsNullOrWhiteSpace(TaxonomyType) ? "Element" : TaxonomyType;
            return base.Save();
        }

        public delegate EditElementViewModel Factory(ObjectModel model, LibrarySourceModel source);
    }
}
