/*
 * No-op IRegistryKey that carries only a name. Every open, create and base-key call returns null,
 * and every read returns null or Unknown. Every write, delete, flush and close does nothing, and
 * the counts and View keep their defaults. Code handed this key therefore sees a key with no
 * subkeys or values, and must handle null arrays from GetSubKeyNames and GetValueNames.
 */
using System.Security.AccessControl;
using Microsoft.Win32;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    public class DummyRegistryKey : IRegistryKey
    {
        public DummyRegistryKey(string name)
        {
            Name = name;
        }

        public void Dispose()
        {
        }

        public string Name { get; }

        /// <summary>
        /// Always null, because no member ever sets it.
        /// </summary>
        public RegistryKey RegistryKeyInstance { get; }

        /// <summary>
        /// Stays 0, as does ValueCount, and View stays RegistryView.Default.
        /// </summary>
        public int SubKeyCount { get; }

        public int ValueCount { get; }

        public RegistryView View { get; }

        /// <summary>
        /// Ignores the given key, so the dummy never becomes backed by a real registry key.
        /// </summary>
        public void Initialize(RegistryKey registryKey)
        {
        }

        public void Close()
        {
        }

        /// <summary>
        /// Each CreateSubKey overload returns null instead of a key, so callers must check the
        /// result before using it.
        /// </summary>
        public IRegistryKey CreateSubKey(string subkey) => null;

        public IRegistryKey CreateSubKey(string subkey, RegistryKeyPermissionCheck permissionCheck) => null;

        public IRegistryKey CreateSubKey(string subkey, RegistryKeyPermissionCheck permissionCheck, RegistryOptions options) => null;

        public void DeleteSubKey(string subkey)
        {
        }

        public void DeleteSubKey(string subkey, bool throwOnMissingSubKey)
        {
        }

        public void DeleteSubKeyTree(string subkey)
        {
        }

        public void DeleteSubKeyTree(string subkey, bool throwOnMissingSubKey)
        {
        }

        public void DeleteValue(string name)
        {
        }

        public void DeleteValue(string name, bool throwOnMissingValue)
        {
        }

        public void Flush()
        {
        }

        public string[] GetSubKeyNames() => null;

        /// <summary>
        /// Every GetValue overload returns null, ignoring even a supplied defaultValue.
        /// </summary>
        public object GetValue(string name) => null;

        public object GetValue(string name, object defaultValue) => null;

        public object GetValue(string name, object defaultValue, RegistryValueOptions options) => null;

        public RegistryValueKind GetValueKind(string name) => RegistryValueKind.Unknown;

        public string[] GetValueNames() => null;

        /// <summary>
        /// OpenBaseKey and both OpenRemoteBaseKey overloads return null rather than opening any
        /// hive.
        /// </summary>
        public IRegistryKey OpenBaseKey(RegistryHive hKey, RegistryView view)
        {
            return null;
        }

        public IRegistryKey OpenRemoteBaseKey(RegistryHive hKey, string machineName)
        {
            return null;
        }

        public IRegistryKey OpenRemoteBaseKey(RegistryHive hKey, string machineName, RegistryView view)
        {
            return null;
        }

        public IRegistryKey OpenSubKey(string name) => null;

        public IRegistryKey OpenSubKey(string name, RegistryKeyPermissionCheck permissionCheck) => null;

        public IRegistryKey OpenSubKey(string name, bool writable) => null;

        public IRegistryKey OpenSubKey(string name, RegistryKeyPermissionCheck permissionCheck, RegistryRights rights) => null;

        /// <summary>
        /// Both SetValue overloads discard the value, so later reads still return null.
        /// </summary>
        public void SetValue(string name, object value)
        {
        }

        public void SetValue(string name, object value, RegistryValueKind valueKind)
        {
        }
    }
}
