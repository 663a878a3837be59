/*
 * Creates and opens new test case documents from templates. CreateNewAsync first checks the
 * template, then imports the optional data variation file and writes the file content chosen by
 * the template's unique id. Next it records the new file and its variation in the project and
 * saves the project. Finally it opens the file and adds arguments taken from the first variation.
 * Mock file templates write their original workflow instead and are not recorded as test cases.
 * Earlier read results are accepted only when they are XML documents.
 */
using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.App.Configuration;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.QA.Mocking;
using UiPath.Studio.Plugin.Workflow.QA.Properties;
using UiPath.Studio.Plugin.Workflow.QA.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Document;
using UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Document
{
    [ImplementationPriority(ImplementationPriority.Test)]
    internal class TestCaseDocumentFactory : WorkflowDocumentFactoryBase, IReaderAware
    {
        private readonly IProjectService _projectService;
        private readonly IApplicationStateService _applicationStateService;
        private readonly IDataVariationService _dataVariationService;
        private readonly IInputArgumentsProvider _argumentsProvider;

        internal const string WorkflowDocumentFactoryId = "{ACB8E7BA-F093-44C1-9B50-33ECA51AAE18}";

        public TestCaseDocumentFactory(IServiceResolver serviceResolver,
            IWorkflowManagementService workflowService,
            IDesignerFileService designerFileService,
            IExtendedFileSystem extendedFileSystem,
            IProjectService projectService,
            IApplicationStateService applicationStateService,
            Func<string, IWorkflowDocument> documentFactoryMethod,
            IDataVariationService dataVariationService,
            IInputArgumentsProvider argumentsProvider)

            : base(serviceResolver, workflowService, designerFileService, extendedFileSystem, documentFactoryMethod, WorkflowDocumentFactoryId)
        {
            _projectService = projectService;
            _applicationStateService = applicationStateService;
            _dataVariationService = dataVariationService;
            _argumentsProvider = argumentsProvider;
        }

        /// <inheritdoc/>
        public override async Task<IDocument> CreateNewAsync(IDocumentTemplate template)
        {
            // A null template, or one whose IsValid is not true, is rejected before any import or
            // file write.
            if (template?.IsValid != true)
                throw new ArgumentException(nameof(PromptableWorkflowTemplate.IsValid));

            if (!(template is IWorkflowDocumentTemplate documentTemplate))
                throw new NotSupportedException(ExceptionMessages.TemplateTypeNotSupported);

            string originalWorkflow = null;
            // Only mock file templates supply original workflow content. A non-empty value selects
            // the mock content below and later skips recording the test case in the project.
            if (template is Mocking.MockFileTemplate mockFileTemplate)
            {
                originalWorkflow = mockFileTemplate.OriginalWorkflow;
            }

            string dataVariationFilePath = null;
            // The import runs before the document file is created, so an exception here stops
            // before anything is written. The returned path is the one recorded in the project and
            // read for arguments.
            if (template is PromptableTestCaseTemplate testCaseTemplate && testCaseTemplate.DataVariationFilePath != null)
            {
                dataVariationFilePath = _dataVariationService.ImportDataVariation(testCaseTemplate.DataVariationFilePath,
                    testCaseTemplate.SelectedSheet, (_projectService.CurrentProject as IWorkflowProjectModel)?.Directory);
            }

            var result = false;
            // Each known id picks the content written to Destination. Any other id throws
            // NotImplementedException before a file is written.
            switch (documentTemplate.UniqueId)
            {
                case "{B72109E1-CCF5-4C0F-9B5A-EA53A7B11785}":
                    result = _designerFileService.CreateNew(
                        documentTemplate.Destination,
                        documentTemplate.DocumentName,
                        Properties.WorkflowDocumentTemplates.TestCase,
                        true);
                    break;
                case "{B72109E1-CCF5-4C0F-9B5A-EA53A7B11786}":
                    result = _designerFileService.CreateNew(
                        documentTemplate.Destination,
                        documentTemplate.DocumentName,
                        Properties.WorkflowDocumentTemplates.CSharpTestCase,
                        true);
                    break;
                case "{A65B17E7-3F06-48FE-898D-12AA28585874}":
                    result = _designerFileService.CreateNew(
                        documentTemplate.Destination,
                        documentTemplate.DocumentName,
                        Properties.WorkflowDocumentTemplates.TestCaseFromWorkflow,
                        true);
                    break;
                case "{A65B17E7-3F06-48FE-898D-12AA28585875}":
                    result = _designerFileService.CreateNew(
                        documentTemplate.Destination,
                        documentTemplate.DocumentName,
                        Properties.WorkflowDocumentTemplates.CSharpTestCaseFromWorkflow,
                        true);
                    break;
                case "{A65B17E7-3F06-48FE-898D-12AA28585897}":
                    result = _designerFileService.CreateNew(
                        documentTemplate.Destination,
                        documentTemplate.DocumentName,
                        originalWorkflow,
                        false);
                    break;
                default:
                    throw new NotImplementedException(ExceptionMessages.TemplateNotImplemented);
            }

            // A false result from CreateNew becomes an ArgumentException that names the template
            // id.
            if (!result)
            {
                throw new ArgumentException(string.Format(ExceptionMessages.FailedToCreateDocumentBasedOnTemplate, documentTemplate.UniqueId));
            }

            var wfProjectModel = _projectService.CurrentProject as IWorkflowProjectModel;
            // Recording requires a workflow project, an editable project and a non-mock template.
            // The destination is stored relative to the project directory together with the
            // imported variation path, which is null when nothing was imported, and the project is
            // saved before the document is opened.
            if (wfProjectModel != null && _applicationStateService.CanEditProject() && string.IsNullOrEmpty(originalWorkflow))
            {
                var relativePath = documentTemplate.Destination.GetPathRelativeTo(_projectService.CurrentProject.Directory);
                wfProjectModel.AddFileInfo(new TestCaseFileInfo(relativePath, dataVariationFilePath));

                await _projectService.SaveAsync(_projectService.CurrentProject);
            }

            // The document is opened only after the project entry has been saved, so the added
            // file info is already in place.
            var document = await OpenAsync(documentTemplate.Destination);

            // Arguments are added only when a variation was imported, and they come from the first
            // variation in the imported file.
            if (!string.IsNullOrEmpty(dataVariationFilePath))
            {
                await _argumentsProvider.AddArgumentsToDocument(_dataVariationService.ExtractFirstVariationFromJson(dataVariationFilePath), document as IWorkflowDocument);
            }

            return document;
        }

        /// <summary>
        /// Earlier reader results are reused only when they are parsed XML documents.
        /// </summary>
        public bool CanUseReaderResult(object readResult) => readResult is XDocument;
    }
}
