/*
 * Runs three installer actions as one: Windows service, registry, then scheduled task. The
 * constructor fixes that order, and install and update pass both arguments to each action in turn.
 * Uninstall walks the same actions in reverse.
 */
using System.Collections.Generic;
using UiPath.BrowserInvocation.Installer.Implementations;

namespace UiPath.BrowserInvocation.Installer
{
    public class BrowserInvocationCustomActions : ICustomActions
    {
        private readonly List<ICustomActions> allActions;

        public BrowserInvocationCustomActions()
        {
            allActions = new List<ICustomActions>
            {
                new WindowsService(),
                new RegistryService(),
                new TaskScheduler()
            };
        }

        public void OnUpdate(string installationPath, bool isCommunityInstallation)
            => allActions.ForEach(action => action.OnUpdate(installationPath, isCommunityInstallation));

        public void OnInstall(string installationPath, bool isCommunityInstallation)
            => allActions.ForEach(action => action.OnInstall(installationPath, isCommunityInstallation));

        public void OnUninstall(string installationPath, bool isCommunityInstallation)
        {
            // Reverses the list in place so uninstall runs scheduled task, registry, then Windows
            // service, undoing the last installed step first.
            allActions.Reverse();
            allActions.ForEach(action => action.OnUninstall(installationPath, isCommunityInstallation));
        }
    }
}
