/*
 * Describes a project template: the names and descriptions shown when choosing it, where its files
 * come from and go to, its entry points, default dependencies and the copy strategy that lays the
 * files down. CopyFrom copies the template's state onto another instance and Clone builds a fresh
 * ProjectTemplate through it. Lists are copied into new list objects whose elements are shared,
 * except the file infos, which are each cloned. The copy strategy and the Group collection are
 * shared by reference. Prompting is handed to any prompter that implements IProjectTemplatePrompt.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates.Strategies;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Templates
{
    public class ProjectTemplate : IProjectTemplate, ICopyFrom<ProjectTemplate>, ICloneable<IProjectTemplate>, IEditTemplateUserFlag, IPromptable
    {
        /// <summary>
        /// A single immutable list used as the default for every template, so sharing it cannot let
        /// one template change another's defaults.
        /// </summary>
        private static readonly ImmutableList<ProjectPackage> s_standardDependencies =  ImmutableList.Create(
            new ProjectPackage("UiPath.UIAutomation.Activities", "20.4.0"),
            new ProjectPackage("UiPath.System.Activities", "20.4.0"),
            new ProjectPackage("UiPath.Excel.Activities", "2.8.3"),
            new ProjectPackage("UiPath.Mail.Activities", "1.8.3"));

        public bool Result { get; set; }

        public string DefaultName { get; set; }

        public string SourceFolderName { get; set; }

        public TemplateDisplayPriority DisplayPriority { get; set; }

        public string Destination { get; set; }

        public string MainFile { get; set; }

        public List<EntryPoint> EntryPoints { get; set; }

        public List<ProjectEntitiesStoreData> EntitiesStores { get; set; }

        public OutputType OutputType { get; set; }
        public ProjectProfile ProjectProfile { get; set; }

        public string TemplateDescription { get; set; }

        public string TemplateName { get; set; }

        public string NewTemplateTitle { get; set; }

        public string UniqueId { get; set; }

        public string TemplateLabel { get; set; }

        public string ProjectDescription { get; set; }

        /// <summary>
        /// A template counts as valid only once a destination has been set.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(Destination);

        public bool ShowExpressionLanguageSelection { get; set; }

        /// <summary>Whether the prompt lets the user choose the target framework (extract as library keeps the source's).</summary>
        public bool ShowTargetFrameworkSelection { get; set; } = true;

        public virtual bool IsUserDefined { get; set; }

        public string ExceptionHandlerWorkflow { get; set; }

        public virtual bool TryHandlePrompter(IPrompter prompt)
        {
            // Returns false for prompters that are not IProjectTemplatePrompt; otherwise returns
            // whatever that prompt reports.
            return prompt is IProjectTemplatePrompt promptBase && promptBase.Prompt(this);
        }

        #region Implementation of IProjectTemplate

        public string FactoryId { get; set; }

        public string IconKey { get; set; } = "ProjectTemplateIcon";

        public bool IsUserSelectable { get; set; } = true;

        public bool IsBlank { get; set; }

        public bool IsTemplate { get; set; }

        public List<ProjectFileInfo> FileInfoCollection { get; set; } = new List<ProjectFileInfo>();

        /// <summary>
        /// Defaults to the shared standard dependency list; after CopyFrom it holds a new mutable
        /// list with the same package objects.
        /// </summary>
        public IEnumerable<ProjectPackage> PredefinedDependencies { get; set; } = s_standardDependencies;

        public IProjectTemplateCopyStrategy CopyStrategy { get; set; } = new ProjectTemplateCopyStrategy();

        /// <summary>
        /// The setter is internal, so only code in this assembly, such as CopyFrom, can turn user
        /// interaction off.
        /// </summary>
        public bool RequiresUserInteraction { get; internal set; } = true;
        #endregion

        /// <summary>
        /// Copies the specified <see cref="ITemplate"/> data into this one
        /// </summary>
        /// <param name="other">The template (to copy from).</param>
        public void CopyFrom(ProjectTemplate other)
        {
            DefaultName = other.DefaultName;
            Destination = other.Destination;
            DisplayPriority = other.DisplayPriority;
            FactoryId = other.FactoryId;
            IconKey = other.IconKey;
            IsBlank = other.IsBlank;
            IsUserDefined = other.IsUserDefined;
            IsTemplate = other.IsTemplate;
            MainFile = other.MainFile;
            // ToList gives the copy its own list, so adding or removing entries does not affect
            // the source, while the entries themselves stay shared; a null list stays null.
            EntryPoints = other.EntryPoints?.ToList();
            EntitiesStores = other.EntitiesStores?.ToList();
            ExceptionHandlerWorkflow = other.ExceptionHandlerWorkflow;
            // The strategy object is shared, not cloned, so both templates use the same instance.
            CopyStrategy = other.CopyStrategy;
            PredefinedDependencies = other.PredefinedDependencies?.ToList();
            PrivateFiles = other.PrivateFiles?.ToList();
            ProjectDescription = other.ProjectDescription;
            ShowExpressionLanguageSelection = other.ShowExpressionLanguageSelection;
            ShowTargetFrameworkSelection = other.ShowTargetFrameworkSelection;
            Result = other.Result;
            SourceFolderName = other.SourceFolderName;
            TemplateDescription = other.TemplateDescription;
            TemplateLabel = other.TemplateLabel;
            TemplateName = other.TemplateName;
            NewTemplateTitle = other.NewTemplateTitle;
            UniqueId = other.UniqueId;
            ExpressionLanguage = other.ExpressionLanguage;
            SupportsPersistence = other.SupportsPersistence;
            RequiresUserInteraction = other.RequiresUserInteraction;
            AutoDispose = other.AutoDispose;

            OutputType = other.OutputType;
            ProjectProfile = other.ProjectProfile;

            // Each file info is cloned so edits on the copy do not reach the source; an element
            // whose clone is not a ProjectFileInfo becomes null through the as cast.
            FileInfoCollection = other.FileInfoCollection?.Select(
                    fi =>
                        fi.Clone() as ProjectFileInfo)
                .ToList();

            IsUserSelectable = other.IsUserSelectable;
            Source = other.Source;
            TargetFramework = other.TargetFramework;
            // Group is assigned by reference, so the copy points at the same variant collection as
            // the source.
            Group = other.Group;
            ModernBehavior = other.ModernBehavior;
        }

        /// <summary>
        /// Always builds a plain ProjectTemplate, so a derived type has to override this to keep
        /// its own type and any data beyond what CopyFrom copies.
        /// </summary>
        public virtual IProjectTemplate Clone()
        {
            var projectTemplate = new ProjectTemplate();
            projectTemplate.CopyFrom(this);
            return projectTemplate;
        }

        /// <summary>
        /// The reference that template lists show: the template's unique id and whether a user may pick it.
        /// </summary>
        public TemplateReference ToReference() => new TemplateReference(UniqueId, IsUserSelectable);

        /// <summary>
        /// The folder that the template's files are copied from: the source folder itself when it is a full path,
        /// else that folder under the templates folder; null when the template names none.
        /// </summary>
        public string GetSourceFolderPath(System.IO.Abstractions.IFileSystem fileSystem, UiPath.Studio.Contracts.Configuration.IPathConstants pathConstants)
        {
            // Returns null for a missing or empty name; a rooted path is returned as is, and a
            // relative name such as "Blank" is combined with the templates folder into that
            // folder's "Blank" subfolder.
            if (string.IsNullOrEmpty(SourceFolderName))
            {
                return null;
            }

            return fileSystem.Path.IsPathRooted(SourceFolderName)
                ? SourceFolderName
                : fileSystem.Path.Combine(pathConstants.ProjectTemplatesFolder, SourceFolderName);
        }

        public void SetIsUserDefined(bool isUserDefined)
        {
            IsUserDefined = isUserDefined;
        }

        public UiPath.Project.ExpressionLanguage ExpressionLanguage { get; set; }

        public bool SupportsPersistence { get; set; }
        
        public bool? ModernBehavior { get; set; }

        public bool AutoDispose { get; internal set; }
        public TemplateSource? Source { get; set; }

        /// <summary>The framework that projects made from the template target.</summary>
        public UiPath.Shared.TargetFramework TargetFramework { get; set; }

        /// <summary>The same template for the other target frameworks, when it has such variants.</summary>
        public IReadOnlyCollection<IProjectTemplate> Group { get; set; }
        public List<string> PrivateFiles { get; set; }

    }
}
