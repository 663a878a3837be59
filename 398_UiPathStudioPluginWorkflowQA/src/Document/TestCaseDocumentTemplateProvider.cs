/*
 * Supplies test case document templates filtered by the current project's expression language.
 * Test projects also receive the test automation templates. Templates are looked up by id in the
 * repository. Generating, saving, loading and deleting user templates are not supported and return
 * null or false.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Document
{
    internal class TestCaseDocumentTemplateProvider : ITemplateProvider<IDocumentTemplate>
    {
        private readonly IProjectService _projectService;
        private readonly TestCaseDocumentTemplateRepository _templateRepository;

        public TestCaseDocumentTemplateProvider(IProjectService projectService, TestCaseDocumentTemplateRepository templateRepository)
        {
            _projectService = projectService;
            _templateRepository = templateRepository;
        }

        /// <inheritdoc />
        public IReadOnlyCollection<TemplateReference> SupportedTemplateReferences
        {
            get
            {
                var currentProject = _projectService.CurrentProject as IWorkflowProjectModel;

                var templatesToAdd = _templateRepository.GenerallySupportedTemplateIds;

                // Only a workflow project with TestProject output adds the test automation
                // templates. A null or non-workflow project gets only the general ones.
                if (currentProject is {OutputType: OutputType.TestProject})
                {
                    templatesToAdd = templatesToAdd.Concat(_templateRepository.TestAutomationTemplateIds);
                }

                // Each entry pairs an expression language with a template reference. Only entries
                // matching the project's language are kept, and a new list is built on every read.
                return templatesToAdd.Where(t => t.Item1 == currentProject?.ExpressionLanguage).Select(t => t.Item2).ToList();
            }
        }

        /// <inheritdoc />
        public IDocumentTemplate GenerateTemplate(string filename) => null;


        /// <inheritdoc />
        public IDocumentTemplate GetTemplate(string id)
        {
            // The lookup goes straight to the repository and does not apply the project filter
            // used above.
            return _templateRepository.FromTemplateId(id);
        }
        
        public bool TryDeleteTemplate(string id) => false;
        public bool TryLoadUserTemplate(string path, out TemplateReference templateReference)
        {
            templateReference = null;
            return false;
        }
        /// <summary>
        /// The source is ignored, and the call forwards to the overload that always declines.
        /// </summary>
        public bool TryLoadUserTemplate(string folderPath, TemplateSource source, out TemplateReference templateReference)
            => TryLoadUserTemplate(folderPath, out templateReference);
        public bool TrySaveUserTemplate(IDocumentTemplate template) => false;
        public bool TrySaveUserTemplateJson(IDocumentTemplate template, string destinationDir) => false;
        public bool TryDeleteUserTemplateJson(string destinationDir) => false;
        /// <summary>
        /// The provider keeps no cached templates, since the supported list is rebuilt on each
        /// read, so there is nothing to reset.
        /// </summary>
        public void Reset()
        {
        }
    }
}
