using UiPath.Studio.Contracts;

namespace UiPath.Studio.Workflow.Shared.Project.ProjectTypes
{
    /// <summary>
    /// For a helper process that holds no open project: the project model read from a project file
    /// outside the studio, a new one for each resolve.
    /// </summary>
    public static class ServiceRegistry
    {
        public static void RegisterDetachedProjectModel(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<DetachedProjectModel>(RegistrationType.PerResolve);
        }
    }
}
