using UiPath.Studio.Activities.Api;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    /// <summary>
    /// Whether the open project is a portable (cross-platform) one, for which the toolbox offers only the
    /// activities that run there.
    /// </summary>
    internal class DesignersForPortableApiRegistration : ApiRegistrationBase
    {
        private const string PortableTargetFramework = "Portable";

        public bool ShowDesignersForPortable { get; private set; }

        public override bool CanPerformRegistration(IWorkflowDesignApi api)
        {
            return api?.ProjectPropertiesService != null;
        }

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            ShowDesignersForPortable = api.ProjectPropertiesService.GetTargetFramework() == PortableTargetFramework;
        }
    }
}
