/*
 * Validates a workflow project for publishing asynchronously, with a heavy flag and a reason, and
 * returns a PublishProjectErrors code.
 */
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Project.Publish.Models;

namespace UiPath.Studio.Plugin.Workflow.Project.Publish.Services
{
    public interface IProjectPublishValidator
    {
        Task<PublishProjectErrors> ValidateAsync(IWorkflowProject project, bool heavy, ValidationReason reason);
    }
}
