/*
 * Builds Development-profile process projects. CreateModel passes the base project and its
 * unmodifiable files to the injected model factory together with this factory's id, and ignores
 * the template. Save options, settings registration, tag, localized type name and the defaults
 * (Unattended runtime, Process output) are fixed for every project. The settings provider is
 * registered and unregistered through the base factory's hooks.
 */
using System.Collections.Generic;

using UiPath.Project.ProjectData;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Project.Settings;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;

namespace UiPath.Studio.Plugin.Workflow.Project
{
    internal class DevelopmentProjectFactory : BaseWorkflowProjectFactory
    {
        internal const string WorkflowProjectFactoryId = "{28204B37-6D96-4F03-BF9E-9D54FACB8DB4}";
        private readonly DevelopmentModelFactory _developmentModelFactory;
        /// <summary>
        /// One shared instance is returned for every project; only files named project.json are
        /// offered.
        /// </summary>
        private static readonly PersistenceOptions s_SaveOptions = new PersistenceOptions(WorkflowProjectFactoryId)
        {
            FileDescription = strings.WorkflowProjectFactory_SaveOptions_FileDescription,
            Filters = new[] { "project.json" }
        };
        private readonly DevelopmentProjectSettingsProvider _developmentProjectSettingsProvider;

        /// <summary>
        /// The factory id parameter is optional, but CreateModel always supplies it.
        /// </summary>
        public delegate DevelopmentProjectModel DevelopmentModelFactory(UiPath.Project.IWorkflowProject project, IEnumerable<string> unmodifiableProjectFiles, string factoryId = null);

        public DevelopmentProjectFactory(DevelopmentModelFactory DevelopmentModelFactory, DevelopmentProjectSettingsProvider developmentProjectSettingsProvider, BaseWorkflowProjectFactoryEnvironment env) : base(env)
        {
            _developmentModelFactory = DevelopmentModelFactory;
            _developmentProjectSettingsProvider = developmentProjectSettingsProvider;
        }

        public override string FactoryId => WorkflowProjectFactoryId;

        public override string Tag => "UiPathStudioProcess";

        protected override string ProjectTypeLocalizedString => strings.WorkflowProject;

        protected override RuntimeBehavior DesiredDefaultRuntimeBehavior => RuntimeBehavior.Unattended;

        protected override OutputType OutputType => OutputType.Process;

        protected override ProjectProfile ProjectProfile => ProjectProfile.Development;

        protected override WorkflowProjectModel CreateModel(UiPath.Project.IWorkflowProject baseProject, IEnumerable<string> unmodifiableFiles, IProjectTemplate projectTemplate)
        {
            // The template is not used, so every Development model is built the same way whichever
            // template was chosen.
            return _developmentModelFactory(baseProject, unmodifiableFiles, FactoryId);
        }

        public override PersistenceOptions GetSaveOptions(IProject doc)
        {
            return s_SaveOptions;
        }

        protected override  void RegisterProjectSettings(WorkflowProjectModel workflowProjectModel)
        {
            _developmentProjectSettingsProvider.RegisterSettings(workflowProjectModel);
        }

        protected override void UnregisterProjectSettings()
        {
            _developmentProjectSettingsProvider.UnregisterSettings();
        }
    }
}
