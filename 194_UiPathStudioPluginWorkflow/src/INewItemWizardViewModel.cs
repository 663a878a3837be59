/*
 * Describes the editable fields of the new-item wizard's view model, which is also the target for
 * data-error rules through IAddDataErrorInfoRule. Along with naming and location fields, it holds
 * the expression language, persistence support and display toggles.
 */
using UiPath.Project;
using UiPath.Studio.App.Validation;

namespace UiPath.Studio.Plugin.Workflow
{
    public interface INewItemWizardViewModel : IAddDataErrorInfoRule
    {
        string Name { get; set; }

        string DialogTitle { get; set; }

        string Location { get; set; }

        string Description { get; set; }

        string Title { get; set; }

        string TemplateDescription { get; set; }

        ExpressionLanguage ExpressionLanguage { get; set; }
        bool SupportsPersistence { get; set; }
        bool ShowLanguageSelection { get; set; }
        bool ShowDescription { get; set; }
    }
}
