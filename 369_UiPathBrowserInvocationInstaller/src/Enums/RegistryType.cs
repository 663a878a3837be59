/*
 * Selects the registry root hive that RegistryService reads, writes or deletes under.
 */
namespace UiPath.BrowserInvocation.Installer.Enums
{
    public enum RegistryType
    {
        LocalMachine,
        CurrentUser,
        ClassesRoot
    }
}
