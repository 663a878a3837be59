using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    /// <summary>
    /// What the designer search looks in: the workflows open in the studio, by their designers' ids.
    /// </summary>
    public class WorkflowProjectSearchContext
    {
        public WorkflowProjectSearchContext(string[] openedWorkflowsIds)
        {
            OpenedWorkflowsIds = openedWorkflowsIds;
        }

        public string[] OpenedWorkflowsIds { get; }
    }

    /// <summary>
    /// Makes the designer search's context from the documents open when the search starts.
    /// </summary>
    public class WorkflowProjectSearchContextFactory
    {
        private readonly IDocumentService _documentService;

        public WorkflowProjectSearchContextFactory(IDocumentService documentService)
        {
            _documentService = documentService;
        }

        public WorkflowProjectSearchContext Create()
        {
            var openedWorkflowsIds = _documentService.Documents
                .OfType<IWorkflowDocument>()
                .Select(document => document.WorkflowId)
                .Where(id => id != null)
                .ToArray();
            return new WorkflowProjectSearchContext(openedWorkflowsIds);
        }
    }
}
