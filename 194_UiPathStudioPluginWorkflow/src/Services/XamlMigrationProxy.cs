/*
 * Loads XAML migrations into the inner migration service as soon as it connects, using the child
 * app domain's assembly container. After that it forwards migration requests one file at a time.
 */
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class XamlMigrationProxy : MarshalByRefServiceProxyBase<IXamlMigrationService>, IXamlMigrationServiceProxy
    {
        public XamlMigrationProxy(Shared.Services.Interfaces.IAppDomainController appDomainController) : base(appDomainController)
        {
        }

        public void LoadMigrations(Shared.Services.Interfaces.IAssemblyContainer assemblyContainer)
        {
            // The null-conditional skips loading when no inner service exists; ApplyMigration
            // below has no such guard.
            InnerService?.LoadMigrations(assemblyContainer);
        }

        public void ApplyMigration(string fileName)
        {
            InnerService.ApplyMigration(fileName);
        }

        protected override void OnAfterConnectToInnerService()
        {
            base.OnAfterConnectToInnerService();
            LoadMigrations(_appDomainController.ChildAppDomainContainer.AssemblyContainer);
        }
    }
}
