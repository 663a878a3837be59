/*
 * Contract for scanning an ActivitiesContext and registering what it finds for a given
 * ProjectProfile.
 */
using System.Threading.Tasks;
using UiPath.Project.ProjectData;
using UiPath.Studio.Plugin.Workflow.Project.Models;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    internal interface IMetadataApiRegistrationService
    {
        Task SetupActivitiesAsync(ActivitiesContext context, ProjectProfile projectProfile);
    }
}
