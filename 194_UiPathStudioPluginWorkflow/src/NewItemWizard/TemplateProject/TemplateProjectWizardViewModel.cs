/*
 * Backs the template-project dialog. Setup turns template descriptions into
 * TemplateProjectViewModel entries, looking a template up by id when the description carries none
 * and skipping entries that cannot be resolved. The first entry becomes the default selection.
 * After that, checking any entry makes it SelectedTemplate, and each selection copies that entry's
 * titles into the wizard's own fields. It also copies the entry's name and description, unless the
 * user has edited them. Finish applies the wizard's values to the selected template and marks it
 * confirmed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Linq;
using ClosedXML.Excel;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard.TemplateProject;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Shared.Extensions;
using DesktopStrings = UiPath.Studio.App.Desktop.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.NewItemWizard.TemplateProject
{
    public class TemplateProjectWizardViewModel : NewItemWizardViewModel
    {
        /// <summary>
        /// TemplateProjectWizard calls this once per Run or export. ServiceRegistry registers the
        /// view model as transient, so each dialog starts from fresh state.
        /// </summary>
        public delegate TemplateProjectWizardViewModel Factory();

        public TemplateProjectWizardViewModel(
            ITemplateService templateService,
            IDialogService fileDialogService,
            PathValidationRules locationValidation,
            IFileSystem fileSystem,
            IMessageBoxService messageBoxService,
            INewProjectWizardSetup newProjectWizardSetup,
            IProfile profile
        ) : base(fileDialogService, locationValidation, fileSystem, messageBoxService,
            newProjectWizardSetup.GetDefaultProjectFolder())
        {
            _templateService = templateService;
            _newProjectWizardSetup = newProjectWizardSetup;
            _profile = profile;
        }

        private readonly INewProjectWizardSetup _newProjectWizardSetup;
        private readonly IProfile _profile;
        private readonly ITemplateService _templateService;
        /// <summary>
        /// A single entry, as in the export flow, gives false here.
        /// </summary>
        public bool HasTemplateSelection => Templates.Count > 1;
        public bool ShouldShowProjectTypes => _profile.ProfileKey != "Business";

        #region SelectedTemplate

        private TemplateProjectViewModel _selectedTemplate;

        public TemplateProjectViewModel SelectedTemplate
        {
            get => _selectedTemplate;
            // The previous value is captured before SetIfChanged overwrites the field. Select then
            // runs only on an actual change, with both old and new entries.
            set
            {
                var previousSelectedTemplate = _selectedTemplate;

                if (SetIfChanged(value, ref _selectedTemplate))
                    Select(_selectedTemplate, previousSelectedTemplate);
            }
        }

        #endregion

        public ObservableCollection<TemplateProjectViewModel> Templates { get; } =
            new ObservableCollection<TemplateProjectViewModel>();

        /// <summary>
        /// The selected template is only touched when the base Finish succeeds. On success, the
        /// wizard's values are applied to the selected template and its Result is set to true,
        /// which lets callers see the confirmation.
        /// </summary>
        public override bool Finish()
        {
            var finished = base.Finish();

            if (finished)
            {
                var projectTemplate = SelectedTemplate.Model;

                _newProjectWizardSetup.Apply(projectTemplate, this);
                projectTemplate.Result = true;
            }

            return finished;
        }

        /// <summary>
        /// Each field falls back to a localized blank-template text when the description leaves it
        /// null. EntryName falls back to the already-resolved Description, and DialogTitle always
        /// equals Title.
        /// </summary>
        private void AddTemplate(ProjectTemplate template, ITemplateProjectDescription entry)
        {
            var templateModel = new TemplateProjectViewModel(template);

            _newProjectWizardSetup.Setup(template, templateModel);

            templateModel.Description = entry.ProjectDescription ??
                                        Shared.LocalizationResources.strings.TemplateProject_BlankTemplate_Description;
            
            templateModel.EntryName = entry.Name ?? templateModel.Description;

            templateModel.Title = entry.WizardTitle ??
                                  Shared.LocalizationResources.strings.TemplateProject_BlankTemplate_Title;

            templateModel.DialogTitle = templateModel.Title;
            
            templateModel.TemplateDescription = entry.WizardDescription ??
                                                DesktopStrings.TemplateProjectDescription;

            Templates.Add(templateModel);
        }

        private bool FinishSetup()
        {
            // When every description was skipped, there is no default and Setup reports failure.
            var defaultTemplate = Templates.FirstOrDefault();

            if (defaultTemplate == null)
                return false;

            var defaultProject = defaultTemplate.Model;
            // The wizard itself is set up from the first template, giving it a starting location
            // and name before selection.
            _newProjectWizardSetup.Setup(defaultProject, this);

            // Assigning with a null previous value makes Select copy the default entry's name and
            // description unconditionally.
            SelectedTemplate = defaultTemplate;
            SelectedTemplate.IsChecked = true;

            // Handlers are attached only after the default entry is checked.
            Templates.ForEach(
                t => t.PropertyChanged += OnTemplatePropertyChanged
            );

            return true;
        }

        /// <summary>
        /// Checking an entry selects it, while unchecking is ignored, so a selection only moves to
        /// a newly checked entry.
        /// </summary>
        private void OnTemplatePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // TemplateProjectViewModel
            const string templateProjectIsChecked = nameof(TemplateProjectViewModel.IsChecked);

            if (e.PropertyName == templateProjectIsChecked)
            {
                var templateProject = sender as TemplateProjectViewModel;

                if (templateProject.IsChecked)
                    SelectedTemplate = templateProject;
            }
        }

        /// <summary>
        /// A field is overwritten only when it still equals the previous entry's value, which keeps
        /// user edits. For example, if the previous Name was "Blank" and the wizard still shows
        /// "Blank", the new entry's Name replaces it; if the user typed "Invoices", that value
        /// stays.
        /// </summary>
        private void Select(INewItemWizardViewModel template, INewItemWizardViewModel previousTemplate)
        {
            DialogTitle = template.DialogTitle;
            Title = template.Title;
            TemplateDescription = template.TemplateDescription;

            if (previousTemplate == null || Description == previousTemplate.Description)
                Description = template.Description;

            if (previousTemplate == null || Name == previousTemplate.Name)
                Name = template.Name;
        }

        /// <summary>
        /// Throws ArgumentNullException on null. Each resolved template is changed in place:
        /// IsTemplate is set, and DefaultName comes from the entry's ProjectName or a localized
        /// default. Returns false when the collection is empty or nothing resolves.
        /// </summary>
        public bool Setup(IReadOnlyCollection<ITemplateProjectDescription> templates)
        {
            templates = templates ?? throw new ArgumentNullException(nameof(templates));

            foreach (var entry in templates)
            {
                var template = entry.Template;

                if (template == null)
                    template = _templateService.GetTemplate<IProjectTemplate>(entry.TemplateId) as ProjectTemplate;

                // A template the service cannot provide is logged with its id and left out. The
                // remaining entries still load.
                if (template == null)
                {
                    Trace.TraceWarning("Setup template project: failed to resolve template " + entry.TemplateId);
                    continue;
                }

                template.IsTemplate = true;
                template.DefaultName = entry.ProjectName ??
                                       Shared.LocalizationResources.strings.TemplateProject_BlankTemplate_DefaultName;
                
                AddTemplate(template, entry);
            }

            return FinishSetup();
        }
    }
}
