/*
 * Adapter that forwards each IRegistryKey member to a wrapped Microsoft.Win32.RegistryKey. Members
 * that yield another key wrap it in a new RegistryKeyWrap and pass null through unchanged, so
 * callers only reach a raw RegistryKey through RegistryKeyInstance. Each wrapper holds its own
 * underlying key: disposing or closing the wrapper releases that key. Wrappers returned from open
 * or create calls must therefore be disposed separately.
 */
using System.Security.AccessControl;
using Microsoft.Win32;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    internal class RegistryKeyWrap : IRegistryKey
    {
        /// <summary>
        /// The only state. Initialize can replace it after construction, and every member reads it
        /// through RegistryKeyInstance.
        /// </summary>
        private RegistryKey _registryKeyInstance;

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(true);
        }
        
        /// <summary>
        /// Disposes the wrapped key regardless of the flag's value.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            RegistryKeyInstance.Dispose();
        }

        public RegistryKeyWrap(RegistryKey registryKey)
        {
            Initialize(registryKey);
        }

        public void Initialize(RegistryKey registryKey)
        {
            _registryKeyInstance = registryKey;
        }

        public RegistryKey RegistryKeyInstance => _registryKeyInstance;

        /// <summary>
        /// Name is the full path including the hive, such as HKEY_CURRENT_USER\Software, which
        /// GetFullKeyName builds on.
        /// </summary>
        public string Name => RegistryKeyInstance.Name;

        public int SubKeyCount => RegistryKeyInstance.SubKeyCount;

        public int ValueCount => RegistryKeyInstance.ValueCount;

        public RegistryView View => RegistryKeyInstance.View;

        public void Close()
        {

            RegistryKeyInstance.Close();
        }

        public IRegistryKey CreateSubKey(string subkey)
        {
            // RegistryKey.CreateSubKey opens the subkey if it already exists and creates it
            // otherwise, returning it writable. A null result is passed on as null.
            var registryKey = RegistryKeyInstance.CreateSubKey(subkey);
            return registryKey == null ? null : new RegistryKeyWrap(registryKey);
        }

        public IRegistryKey CreateSubKey(string subkey, RegistryKeyPermissionCheck permissionCheck)
        {
            var registryKey = RegistryKeyInstance.CreateSubKey(subkey, permissionCheck);
            return registryKey == null ? null : new RegistryKeyWrap(registryKey);
        }

        public IRegistryKey CreateSubKey(string subkey, RegistryKeyPermissionCheck permissionCheck, RegistryOptions options)
        {
            var registryKey = RegistryKeyInstance.CreateSubKey(subkey, permissionCheck, options);
            return registryKey == null ? null : new RegistryKeyWrap(registryKey);
        }

        public void DeleteSubKey(string subkey)
        {
            // Throws InvalidOperationException when the subkey has subkeys of its own, and
            // ArgumentException when it is missing; the next overload can suppress the missing
            // case.
            RegistryKeyInstance.DeleteSubKey(subkey);
        }

        public void DeleteSubKey(string subkey, bool throwOnMissingSubKey)
        {
            RegistryKeyInstance.DeleteSubKey(subkey, throwOnMissingSubKey);
        }

        public void DeleteSubKeyTree(string subkey)
        {
            // Deletes the subkey together with all of its descendants.
            RegistryKeyInstance.DeleteSubKeyTree(subkey);
        }

        public void DeleteSubKeyTree(string subkey, bool throwOnMissingSubKey)
        {
            RegistryKeyInstance.DeleteSubKeyTree(subkey, throwOnMissingSubKey);
        }

        public void DeleteValue(string name)
        {
            // A missing value throws ArgumentException unless the next overload is called with
            // throwOnMissingValue set to false.
            RegistryKeyInstance.DeleteValue(name);
        }

        public void DeleteValue(string name, bool throwOnMissingValue)
        {
            RegistryKeyInstance.DeleteValue(name, throwOnMissingValue);
        }

        public void Flush()
        {
            // Writes pending changes to disk immediately instead of leaving the timing to the
            // system.
            RegistryKeyInstance.Flush();
        }

        public string[] GetSubKeyNames()
        {
            return RegistryKeyInstance.GetSubKeyNames();
        }

        public object GetValue(string name)
        {
            // Returns null when the value is absent, whereas the overloads below return
            // defaultValue in that case.
            return RegistryKeyInstance.GetValue(name);
        }

        public object GetValue(string name, object defaultValue)
        {
            return RegistryKeyInstance.GetValue(name, defaultValue);
        }

        public object GetValue(string name, object defaultValue, RegistryValueOptions options)
        {
            // RegistryValueOptions.DoNotExpandEnvironmentNames makes expandable strings come back
            // with their environment variables unexpanded.
            return RegistryKeyInstance.GetValue(name, defaultValue, options);
        }

        public RegistryValueKind GetValueKind(string name)
        {
            return RegistryKeyInstance.GetValueKind(name);
        }

        public string[] GetValueNames()
        {
            return RegistryKeyInstance.GetValueNames();
        }

        public IRegistryKey OpenBaseKey(RegistryHive hKey, RegistryView view)
        {
            // RegistryKey.OpenBaseKey is static, so this ignores the wrapped key and opens the
            // given hive in the requested 32- or 64-bit view.
            var registryKey = RegistryKey.OpenBaseKey(hKey, view);
            return registryKey == null ? null : new RegistryKeyWrap(registryKey);
        }

        public IRegistryKey OpenRemoteBaseKey(RegistryHive hKey, string machineName)
        {
            var registryKey = RegistryKey.OpenRemoteBaseKey(hKey, machineName);
            return registryKey == null ? null : new RegistryKeyWrap(registryKey);
        }

        public IRegistryKey OpenRemoteBaseKey(RegistryHive hKey, string machineName, RegistryView view)
        {
            var registryKey = RegistryKey.OpenRemoteBaseKey(hKey, machineName, view);
            return registryKey == null ? null : new RegistryKeyWrap(registryKey);
        }

        public IRegistryKey OpenSubKey(string name)
        {
            // Opens the subkey read-only, and returns null when it does not exist.
            var registryKey = RegistryKeyInstance.OpenSubKey(name);
            return registryKey == null ? null : new RegistryKeyWrap(registryKey);
        }

        public IRegistryKey OpenSubKey(string name, RegistryKeyPermissionCheck permissionCheck)
        {
            var registryKey = RegistryKeyInstance.OpenSubKey(name, permissionCheck);
            return registryKey == null ? null : new RegistryKeyWrap(registryKey);
        }

        public IRegistryKey OpenSubKey(string name, bool writable)
        {
            // Passing writable as true is required before calling SetValue, CreateSubKey or any
            // delete method on the returned key.
            var registryKey = RegistryKeyInstance.OpenSubKey(name, writable);
            return registryKey == null ? null : new RegistryKeyWrap(registryKey);
        }

        public IRegistryKey OpenSubKey(string name, RegistryKeyPermissionCheck permissionCheck, RegistryRights rights)
        {
            var registryKey = RegistryKeyInstance.OpenSubKey(name, permissionCheck, rights);
            return registryKey == null ? null : new RegistryKeyWrap(registryKey);
        }

        public void SetValue(string name, object value)
        {
            // Without an explicit kind, the registry type is inferred from the .NET type of the
            // value; for example, int becomes DWord and string becomes String.
            RegistryKeyInstance.SetValue(name, value);
        }

        public void SetValue(string name, object value, RegistryValueKind valueKind)
        {
            RegistryKeyInstance.SetValue(name, value, valueKind);
        }
    }
}
