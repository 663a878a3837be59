/*
 * IRegistry adapter over the static Microsoft.Win32.Registry class. Each hive property builds a
 * new RegistryKeyWrap around the shared predefined key on every read, so two reads give two
 * wrapper objects over the same hive. The value methods address keys by a full path that starts
 * with a hive name, which is the form GetFullKeyName produces.
 */
using Microsoft.Win32;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    internal class RegistryWrap : IRegistry
    {
        public IRegistryKey ClassesRoot
        {
            get
            {
                var registryKey = Registry.ClassesRoot;
                return registryKey == null ? null : new RegistryKeyWrap(registryKey);
            }
        }

        public IRegistryKey CurrentConfig
        {
            get
            {
                var registryKey = Registry.CurrentConfig;
                return registryKey == null ? null : new RegistryKeyWrap(registryKey);
            }
        }

        public IRegistryKey CurrentUser
        {
            get
            {
                var registryKey = Registry.CurrentUser;
                return registryKey == null ? null : new RegistryKeyWrap(registryKey);
            }
        }

        public IRegistryKey LocalMachine
        {
            get
            {
                var registryKey = Registry.LocalMachine;
                return registryKey == null ? null : new RegistryKeyWrap(registryKey);
            }
        }

        public IRegistryKey PerformanceData
        {
            get
            {
                var registryKey = Registry.PerformanceData;
                return registryKey == null ? null : new RegistryKeyWrap(registryKey);
            }
        }

        public IRegistryKey Users
        {
            get
            {
                var registryKey = Registry.Users;
                return registryKey == null ? null : new RegistryKeyWrap(registryKey);
            }
        }

        public object GetValue(string keyName, string valueName, object defaultValue)
        {
            // Returns null when the key does not exist, and defaultValue when the key exists but
            // the value does not.
            return Registry.GetValue(keyName, valueName, defaultValue);
        }

        public void SetValue(string keyName, string valueName, object value)
        {
            // Registry.SetValue creates the key path when it is missing. A path that does not
            // start with a valid hive name throws ArgumentException.
            Registry.SetValue(keyName, valueName, value);
        }

        public void SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind)
        {
            Registry.SetValue(keyName, valueName, value, valueKind);
        }
    }
}
