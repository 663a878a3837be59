/*
 * Holds the display and naming data for one entry in the template-project wizard, wrapping its
 * ProjectTemplate. Only IsChecked raises change notification. The wizard view model listens to
 * that notification to move its selection, while the other properties are plain values filled when
 * the entry is built.
 */
using UiPath.Project;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.Workflow;

namespace UiPath.Studio.Plugin.Workflow.NewItemWizard.TemplateProject
{
    public class TemplateProjectViewModel : NotifyDataErrorInfoImpl, IAddDataErrorInfoRule, INewItemWizardViewModel
    {
        public TemplateProjectViewModel(ProjectTemplate model)
        {
            Model = model;
        }

        public string Description { get; set; }
        public string DialogTitle { get; set; }
        public string EntryName { get; set; }
        public ExpressionLanguage ExpressionLanguage { get; set; }
        
        #region IsChecked

        /// <summary>
        /// Backing field for IsChecked. SetIfChanged only assigns, and notifies, on an actual
        /// change.
        /// </summary>
        private bool _isChecked;

        public bool IsChecked
        {
            get => _isChecked;
            set => SetIfChanged(value, ref _isChecked);
        }

        #endregion
        
        public string Location { get; set; }
        /// <summary>
        /// The template this entry was built from. TemplateProjectWizard.Run returns it when this
        /// entry is confirmed.
        /// </summary>
        public ProjectTemplate Model { get; }
        public string Name { get; set; }
        public bool ShowDescription { get; set; }
        public bool ShowLanguageSelection { get; set; }
        public bool SupportsPersistence { get; set; }

        #region TemplateDescription

        // INewItemWizardViewModel
        public string TemplateDescription { get; set; }

        #endregion
        
        public string Title { get; set; }
    }
}
