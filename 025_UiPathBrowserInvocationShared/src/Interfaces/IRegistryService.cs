/*
 * Reads one stored value, named by a key and value name, as type T.
 */
namespace UiPath.BrowserInvocation.Shared.Interfaces
{
    public interface IRegistryService
    {
        T Get<T>(string key, string name);
    }
}
