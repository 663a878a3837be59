/*
 * Contract every installer step implements; each hook gets the install folder and the community
 * (per-user) flag.
 */
namespace UiPath.BrowserInvocation.Installer
{
    public interface ICustomActions
    {
        void OnInstall(string installationPath, bool isCommunityInstallation);

        void OnUpdate(string installationPath, bool isCommunityInstallation);

        void OnUninstall(string installationPath, bool isCommunityInstallation);
    }
}
