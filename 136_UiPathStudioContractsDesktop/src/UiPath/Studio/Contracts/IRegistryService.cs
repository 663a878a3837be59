namespace UiPath.Studio.Contracts
{
    /// <summary>The registry hive that a key is under.</summary>
    public enum RegistryType
    {
        HKLM,
        HKCU,
        HKCR,
    }

    /// <summary>
    /// Reads, writes and deletes the values of registry keys; a name of null or empty is the key's
    /// default value.
    /// </summary>
    public interface IRegistryService
    {
        T Get<T>(RegistryType registryType, string key, string name = null);

        void Set<T>(RegistryType registryType, string key, string name, T value);

        void Delete(RegistryType registryType, string key);
    }
}
