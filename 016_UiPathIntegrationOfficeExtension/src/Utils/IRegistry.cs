namespace UiPath.Integration.OfficeExtensions.Utils
{
    /// <summary>
    /// The registry hives as IRegistryKey, and value reads by full key path, so registry access can
    /// be replaced.
    /// </summary>
    internal interface IRegistry
    {
        IRegistryKey ClassesRoot { get; }
        IRegistryKey CurrentUser { get; }
        IRegistryKey LocalMachine { get; }
        object GetValue(string keyName, string valueName, object defaultValue);
    }
}
