/*
 * Creates and persists test automation projects. It sets the factory id, tag, development profile,
 * test-project output type and personal runtime behaviour. Model creation goes to an injected
 * delegate, which yields QAProjectModel instances stamped with this factory's id. Project settings
 * are registered and unregistered through the pro settings provider, and every project shares one
 * save-options object that filters for project.json.
 */
using System.Collections.Generic;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.QA.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.QA.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Project.Factory
{
    internal class QAProjectFactory : BaseWorkflowProjectFactory
    {
        /// <summary>
        /// ProTemplateFactory returns the same value for test-project templates, which links those
        /// templates to this factory.
        /// </summary>
        internal const string QAProjectFactoryId =
            "{18D0A0D9-1F28-4B1F-B8AF-14ACD24C1AAD}";

        /// <summary>
        /// One static instance is returned for every project, so any change to it affects all
        /// projects.
        /// </summary>
        private static readonly PersistenceOptions s_saveOptions =
            new PersistenceOptions(QAProjectFactoryId)
            {
                FileDescription = strings.QAProjectFactory_SaveOptions_FileDescription,
                Filters = new[] { "project.json" }
            };

        private readonly QAProjectModelFactory _qaProjectModelFactory;
        private readonly ProProjectSettingsProvider _proProjectSettingsProvider;

        /// <summary>
        /// Callers pass only the project, its unmodifiable files and an optional factory id;
        /// CreateModel always supplies this factory's id.
        /// </summary>
        public delegate QAProjectModel QAProjectModelFactory(
            IWorkflowProject project,
            IEnumerable<string> unmodifiableProjectFiles,
            string factoryId = null);

        public QAProjectFactory(
            QAProjectModelFactory qaProjectModelFactory,
            ProProjectSettingsProvider proProjectSettingsProvider,
            BaseWorkflowProjectFactoryEnvironment deps) : base(deps)
        {
            _qaProjectModelFactory = qaProjectModelFactory;
            _proProjectSettingsProvider = proProjectSettingsProvider;
        }

        public override string FactoryId => QAProjectFactoryId;

        public override string Tag => "UiPathStudioTest";

        protected override ProjectProfile ProjectProfile => ProjectProfile.Development;

        public override PersistenceOptions GetSaveOptions(IProject project)
        {
            return s_saveOptions;
        }

        protected override WorkflowProjectModel CreateModel(
            IWorkflowProject baseProject,
            IEnumerable<string> unmodifiableFiles,
            IProjectTemplate projectTemplate)
        {
            // The project template argument is not forwarded; the model receives only the project,
            // its unmodifiable files and this factory's id.
            return _qaProjectModelFactory(
                baseProject,
                unmodifiableFiles,
                factoryId: FactoryId);
        }

        protected override OutputType OutputType => OutputType.TestProject;

        protected override RuntimeBehavior DesiredDefaultRuntimeBehavior => RuntimeBehavior.Personal;

        /// <summary>
        /// Registration hands the model to the provider, while unregistration takes no model and
        /// relies on the provider's own state.
        /// </summary>
        protected override void RegisterProjectSettings(WorkflowProjectModel workflowProjectModel)
        {
            _proProjectSettingsProvider.RegisterSettings(workflowProjectModel);
        }

        protected override void UnregisterProjectSettings()
        {
            _proProjectSettingsProvider.UnregisterSettings();
        }
    }
}
