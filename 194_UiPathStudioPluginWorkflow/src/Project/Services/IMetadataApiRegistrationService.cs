/*
 * Contract with a single asynchronous step that sets up activities from an activities context and
 * a project profile, cancellable by token.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Project.ProjectData;
using UiPath.Studio.Plugin.Workflow.Project.Models;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    public interface IMetadataApiRegistrationService
    {
        Task SetupActivitiesAsync(ActivitiesContext context, ProjectProfile projectProfile, CancellationToken token);
    }
}
