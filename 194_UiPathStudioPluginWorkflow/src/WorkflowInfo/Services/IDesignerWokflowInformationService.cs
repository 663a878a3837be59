/*
 * Designer-bound variant of the workflow information service. Besides the serializer-based
 * initialization it inherits, it can initialize from a designer and refresh argument information
 * from a configured list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.StudioCommon.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.WorkflowInfo.Services
{
    public interface IDesignerWokflowInformationService : IWokflowInformationService
    {
        Task<WorkflowInformation> Initialize(IWorkflowDesigner designer);
        List<ArgumentInformation> RefreshArgumentsInformation(List<ArgumentInformation> configuredArguments);
    }
}
