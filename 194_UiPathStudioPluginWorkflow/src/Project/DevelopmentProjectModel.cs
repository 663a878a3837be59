/*
 * Project model for development projects. When built, it can add the default entry point to the
 * project's entry-point list. It counts files and folders as tracked by comparing their paths,
 * relative to the project directory, with the default entry point and the registered entry points.
 * Custom templates made from it get an icon for the expression language, the blank-template label
 * and the ignored files as private files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Entities;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Project
{
    internal class DevelopmentProjectModel : WorkflowProjectModel, IDevelopmentProjectModel
    {
        private const string CustomVBProjectTemplateIconKey = "CustomProcessVBIcon";
        private const string CustomCSharpProjectTemplateIconKey = "CustomProcessCSharpIcon";

        public DevelopmentProjectModel(IAppDomainContainerManager containerManager, IExtendedFileSystem fileSystem, IWorkflowProject project, IEnumerable<string> unmodifiableProjectFiles, IOutputLoggerService outputLoggerService, IWebServiceFileSystem webServiceInstaller, ILocalEntitiesService localEntitiesService, IProfile profile, Func<WorkflowProjectModel, HashSet<string>, IWorkflowProjectItemFactory> itemFactoryFactory, string factoryId = null) : base(containerManager, fileSystem, project, unmodifiableProjectFiles, outputLoggerService, webServiceInstaller, localEntitiesService, itemFactoryFactory, factoryId)
        {
            // Entry points are registered only when the project has a root and the profile flag is
            // on. Otherwise the relative path stays null and the block below is skipped.
            var isMultipleEntryPointsEnabled = Root != null && profile.GetFlag("EnableMultipleEntryPoints");
            var designEntryPointRelativePath = isMultipleEntryPointsEnabled
                ? DefaultEntryPoint?.Location?.GetPathRelativeTo(Directory)
                : null;
            // Adds the default entry point only when no entry point is already registered at its
            // relative path, so an existing registration is not added twice.
            if (designEntryPointRelativePath != null && GetEntryPoint(designEntryPointRelativePath) == null)
            {
                AddEntryPoint(DefaultEntryPoint.Location, Guid.Empty);
            }
        }

        protected override IProjectTemplate AddCustomTemplateData(CustomProjectTemplate template)
        {
            // Any language other than VisualBasic gets the C# icon key.
            template.IconKey = template.ExpressionLanguage == ExpressionLanguage.VisualBasic
                ? CustomVBProjectTemplateIconKey
                : CustomCSharpProjectTemplateIconKey;

            template.TemplateLabel = LocalizationResources.strings.NewBlankProjectTemplateLabel;
            // Copies the ignored-file set into a list, or stays null when the set is null.
            template.PrivateFiles = IgnoredFiles?.ToList();

            return template;
        }

        public override HashSet<string> IgnoredFiles =>
            InternalProject.DesignOptions.ProcessOptions.IgnoredFiles;

        protected override bool IsFileTracked(IProjectItem file)
        {
            // The first test is reference equality with the default entry point. The second looks
            // for any registered entry point at the file's relative path.
            return file == DefaultEntryPoint || GetEntryPoint(file.Location.GetPathRelativeTo(Directory)) != null;
        }

        protected override bool IsFolderTracked(IProjectItem folder)
        {
            var relativeFolderPath = folder.Location.MakeRelative(Directory);

            // This is a prefix test, so a folder is tracked when it holds the default entry point,
            // for example folder "Flows" and entry point "Flows\Main.xaml". This check is
            // case-sensitive, while the entry-point list check below ignores case.
            if (DefaultEntryPoint?.Location?.MakeRelative(Directory).StartsWith(relativeFolderPath) == true)
            {
                return true;
            }

            if (InternalProject.EntryPoints?
                .Any(ep => ep.FilePath.StartsWith(relativeFolderPath, StringComparison.InvariantCultureIgnoreCase)) ==
                true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a model from the three per-project arguments only; the other constructor
        /// parameters are not in its signature.
        /// </summary>
        public delegate IDevelopmentProjectModel Factory(IWorkflowProject project,
            IEnumerable<string> unmodifiableProjectFiles,
            Func<WorkflowProjectModel, HashSet<string>, IWorkflowProjectItemFactory> itemFactoryFactory);
    }
}
