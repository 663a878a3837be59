using System;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Document
{
    /// <summary>
    /// A document factory for workflow files: a derived factory creates the file from a template, and the
    /// document of a file is the one that the plug-in's document factory method makes for its path.
    /// </summary>
    internal abstract class WorkflowDocumentFactoryBase : IDocumentFactory
    {
        protected readonly IServiceResolver _serviceResolver;
        protected readonly IWorkflowManagementService _workflowService;
        protected readonly IDesignerFileService _designerFileService;
        protected readonly IExtendedFileSystem _extendedFileSystem;
        private readonly Func<string, IWorkflowDocument> _documentFactoryMethod;

        protected WorkflowDocumentFactoryBase(IServiceResolver serviceResolver,
            IWorkflowManagementService workflowService,
            IDesignerFileService designerFileService,
            IExtendedFileSystem extendedFileSystem,
            Func<string, IWorkflowDocument> documentFactoryMethod,
            string factoryId)
        {
            _serviceResolver = serviceResolver;
            _workflowService = workflowService;
            _designerFileService = designerFileService;
            _extendedFileSystem = extendedFileSystem;
            _documentFactoryMethod = documentFactoryMethod;
            FactoryId = factoryId;
        }

        /// <summary>The id that the factory's templates name as theirs.</summary>
        public string FactoryId { get; }

        /// <summary>The factory's id among the document factories (its <see cref="FactoryId"/>).</summary>
        public string Id => FactoryId;

        public abstract Task<IDocument> CreateNewAsync(IDocumentTemplate template);

        public virtual Task<IDocument> OpenAsync(string filePath) => Task.FromResult<IDocument>(_documentFactoryMethod(filePath));
    }
}
