using System;
using Microsoft.Win32;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    /// <summary>
    /// One registry key, with the RegistryKey members that the setup and repair code use.
    /// </summary>
    public interface IRegistryKey : IDisposable
    {
        string Name { get; }
        int SubKeyCount { get; }
        int ValueCount { get; }
        IRegistryKey CreateSubKey(string subkey);
        void DeleteSubKeyTree(string subkey);
        void DeleteSubKeyTree(string subkey, bool throwOnMissingSubKey);
        string[] GetSubKeyNames();
        object GetValue(string name);
        string[] GetValueNames();
        IRegistryKey OpenSubKey(string name);
        IRegistryKey OpenSubKey(string name, bool writable);
        void SetValue(string name, object value);
        void SetValue(string name, object value, RegistryValueKind valueKind);
    }
}
