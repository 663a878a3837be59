using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Resources;
using Newtonsoft.Json;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Factory
{
    /// <summary>
    /// The built-in project templates of one project type. Each is read once, when it is added, from
    /// the template.json of its folder under the product's project templates folder; a template whose
    /// folder holds none is the factory's blank template under that id. Callers get clones, so the
    /// kept templates never change.
    /// </summary>
    public abstract class BaseProjectTemplateFactory : IProjectTemplateFactory
    {
        private const string TemplateFileName = "template.json";

        protected readonly IFileSystem _fileSystem;
        protected readonly IPathConstants _pathConstants;
        protected readonly IProjectTemplateBuilder _projectTemplateBuilder;

        /// <summary>
        /// Template id to the template's folder name and the template read from it.
        /// </summary>
        protected readonly Dictionary<string, Tuple<string, ProjectTemplate>> _idsToFoldersAndProjectTemplates =
            new Dictionary<string, Tuple<string, ProjectTemplate>>();

        protected BaseProjectTemplateFactory(IFileSystem fileSystem, IPathConstants pathConstants, IProjectTemplateBuilder projectTemplateBuilder)
        {
            _fileSystem = fileSystem;
            _pathConstants = pathConstants;
            _projectTemplateBuilder = projectTemplateBuilder;
        }

        /// <summary>
        /// Where the texts of templates added with useResource are looked up: their template.json
        /// names resource keys instead of texts.
        /// </summary>
        protected abstract ResourceManager ResourceManager { get; }

        public IReadOnlyCollection<TemplateReference> SupportedTemplateReferences =>
            _idsToFoldersAndProjectTemplates.Values.Select(t => t.Item2.ToReference()).ToArray();

        public abstract ProjectTemplate GetBlankTemplate();

        protected abstract ProjectTemplate CreateNewTemplate();

        /// <summary>
        /// The id of the project factory that creates projects from a template of this data.
        /// </summary>
        protected abstract string GetTemplateFactoryId(TemplateData data);

        public ProjectTemplate FromTemplateId(string id)
        {
            return _idsToFoldersAndProjectTemplates.TryGetValue(id, out var folderAndTemplate)
                ? folderAndTemplate.Item2.Clone() as ProjectTemplate
                : null;
        }

        public ProjectTemplate CreateProjectTemplate(TemplateData templateData)
        {
            var template = _projectTemplateBuilder.BuildFromTemplateData(templateData);
            template.FactoryId = GetTemplateFactoryId(templateData);
            return template;
        }

        /// <summary>
        /// A hidden template is offered only where the caller asks for it by id; it is left out of
        /// the templates the user picks from.
        /// </summary>
        protected void AddTemplate(string id, string folderName, bool isHidden, bool useResource)
        {
            var folder = _fileSystem.Path.Combine(_pathConstants.ProjectTemplatesFolder, folderName);
            var templateData = ReadTemplateData(folder);
            ProjectTemplate template;
            if (templateData == null)
            {
                template = CreateNewTemplate();
                template.FactoryId = GetTemplateFactoryId(new TemplateData { IsBlank = true, OutputType = template.OutputType, ProjectProfile = template.ProjectProfile });
                template.IsBlank = true;
            }
            else
            {
                if (useResource)
                {
                    LocalizeTexts(templateData);
                }

                template = CreateProjectTemplate(templateData);
                template.SourceFolderName = folder;
            }

            template.UniqueId = id;
            template.IsUserSelectable = !isHidden;
            _idsToFoldersAndProjectTemplates[id] = Tuple.Create(folderName, template);
        }

        private TemplateData ReadTemplateData(string folder)
        {
            var path = _fileSystem.Path.Combine(folder, TemplateFileName);
            if (!_fileSystem.File.Exists(path))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<TemplateData>(_fileSystem.File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                ex.Trace($"Unable to read the project template {path}");
                return null;
            }
        }

        private void LocalizeTexts(TemplateData templateData)
        {
            templateData.Name = Localize(templateData.Name);
            templateData.Description = Localize(templateData.Description);
            templateData.Label = Localize(templateData.Label);
            templateData.NewTemplateTitle = Localize(templateData.NewTemplateTitle);
            templateData.DefaultProjectName = Localize(templateData.DefaultProjectName);
            templateData.DefaultProjectDescription = Localize(templateData.DefaultProjectDescription);
        }

        /// <summary>
        /// A text that is no resource key stays as it is.
        /// </summary>
        private string Localize(string key) =>
            string.IsNullOrEmpty(key) ? key : ResourceManager?.GetString(key) ?? key;
    }
}
