using UiPath.Project;
using UiPath.Project.ProjectData;

namespace UiPath.Studio.Entities.Models
{
    /// <summary>
    /// What is needed to install the entities of one service document into a project.
    /// </summary>
    public interface IEntitiesInstallParams
    {
        IWorkflowProject Project { get; }

        string ServiceDocument { get; }

        /// <summary>
        /// Names the installed assembly; a new reference means a new installation.
        /// </summary>
        string UniqueReference { get; }

        string DataPath { get; }

        EntitiesCompilerParams GetCompilerParams();
    }

    public static class EntitiesInstallParamsExtensions
    {
        public static ProjectEntitiesStoreData AsProjectEntitiesStoreData(this IEntitiesInstallParams installParams)
        {
            return new ProjectEntitiesStoreData
            {
                ServiceDocument = installParams.ServiceDocument,
                UniqueReference = installParams.UniqueReference
            };
        }
    }
}
