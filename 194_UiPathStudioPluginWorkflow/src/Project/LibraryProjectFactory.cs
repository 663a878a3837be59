/*
 * Builds library workflow projects whose output type is Library and whose default runtime is
 * Attended. CreateModel hands the base project, its unmodifiable files and this factory's id to
 * the injected model factory and ignores the template. The project profile is not fixed: it is
 * derived from the profile object taken from the environment at construction. Save options and
 * settings registration are handled the same way as in the other workflow factories.
 */
using System.Collections.Generic;

using UiPath.Project.ProjectData;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Project.Settings;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;

namespace UiPath.Studio.Plugin.Workflow.Project
{
    internal class LibraryProjectFactory : BaseWorkflowProjectFactory
    {
        #region Constants and Fields
        internal const string LibraryProjectFactoryId = "{209386FA-61F3-4862-A444-03A4FD862D7E}";
        private readonly LibraryModelFactory _libraryModelfactory;
        /// <summary>
        /// Captured once from the environment and possibly null; ProjectProfile reads its key on
        /// each access.
        /// </summary>
        private readonly IProfile _currentProfile;
        /// <summary>
        /// One shared instance is returned for every project; only files named project.json are
        /// offered.
        /// </summary>
        private static readonly PersistenceOptions s_SaveOptions = new PersistenceOptions(LibraryProjectFactoryId)
        {
            FileDescription = strings.WorkflowProjectFactory_SaveOptions_FileDescription,
            Filters = new[] { "project.json" }
        };

        private readonly LibraryProjectSettingsProvider _libraryProjectSettingsProvider;
        #endregion

        public delegate LibraryProjectModel LibraryModelFactory(UiPath.Project.IWorkflowProject project, IEnumerable<string> unmodifiableProjectFiles, string factoryId = null);

        #region Constructors and Destructor
        public LibraryProjectFactory(LibraryModelFactory libraryModelFactory, LibraryProjectSettingsProvider libraryProjectSettingsProvider, BaseWorkflowProjectFactoryEnvironment env)
            : base(env)
        {
            _libraryModelfactory = libraryModelFactory;
            _libraryProjectSettingsProvider = libraryProjectSettingsProvider;
            _currentProfile = env.CurrentProfile;
        }

        #endregion

        #region Public Methods and Operators

        public override string FactoryId
        {
            get
            {
                return LibraryProjectFactoryId;
            }
        }

        public override string Tag
        {
            get
            {
                return "UiPathStudioLibrary";
            }
        }

        protected override WorkflowProjectModel CreateModel(UiPath.Project.IWorkflowProject baseProject, IEnumerable<string> unmodifiableFiles, IProjectTemplate projectTemplate)
        {
            // The template is not used, so the chosen template never changes the library model.
            return _libraryModelfactory(baseProject, unmodifiableFiles, FactoryId);
        }

        protected override string ProjectTypeLocalizedString
        {
            get
            {
                return strings.LibraryProject;
            }
        }

        protected override RuntimeBehavior DesiredDefaultRuntimeBehavior => RuntimeBehavior.Attended;

        protected override OutputType OutputType => OutputType.Library;

        /// <summary>
        /// A null profile passes a null key to ToProjectProfile, so the profile mapping decides the
        /// result for that case.
        /// </summary>
        protected override ProjectProfile ProjectProfile => ProfileKeys.ToProjectProfile(_currentProfile?.ProfileKey);

        protected override void RegisterProjectSettings(WorkflowProjectModel workflowProjectModel)
        {
            _libraryProjectSettingsProvider.RegisterSettings(workflowProjectModel);
        }

        protected override void UnregisterProjectSettings()
        {
            _libraryProjectSettingsProvider.UnregisterSettings();
        }

        public override PersistenceOptions GetSaveOptions(IProject project)
        {
            return s_SaveOptions;
        }

        #endregion
    }
}
