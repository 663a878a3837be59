/*
 * Internal contract for starting activity registration from an assembly container, project profile
 * and target framework. The context and all metadata are handed out asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Project.ProjectData;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Project.Models;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    internal interface IActivitiesRegistrationService
    {
        Task<ActivitiesContext> GetContextAsync();

        Task<IEnumerable<ActivitiesAssemblyInformation>> GetAllMetadataAsync();

        /// <summary>
        /// FireRegistration returns nothing to await; WaitRegistrationAsync is the separate
        /// Task-returning member a caller can await.
        /// </summary>
        void FireRegistration(IAssemblyContainer container, ProjectProfile projectProfile, TargetFramework projectTargetFramework);

        Task WaitRegistrationAsync();
    }
}
