/*
 * Contract for a workflow's information. It reports whether JSON metadata exists, whether view
 * models are supported, and the workflow name. It initializes from a serializer, sets and resolves
 * icon paths, and saves both the information and the workflow.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Serializer;
using UiPath.StudioCommon.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.WorkflowInfo.Services
{
    public interface IWokflowInformationService
    {
        bool HasJsonMetadata { get; }

        bool SupportsViewModels { get; }

        string WorkflowName { get; }

        Task<WorkflowInformation> Initialize(IWorkflowInfoSerializer serializer);
        string SetNewIcon(string filePath);
        void SaveWorkflowInfo(WorkflowInformation workflowInfo, string workflowFileName = null);
        Task SaveWorkflowAsync();
        string GetIconFullPath(string fileName);
    }
}
