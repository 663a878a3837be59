using System;
using Microsoft.Win32;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Shell.Services
{
    /// <summary>The Windows registry: values read, written and keys deleted under one of its roots.</summary>
    public sealed class RegistryService : IRegistryService
    {
        public T Get<T>(RegistryType registryType, string key, string name = null)
        {
            using (var registryKey = Root(registryType).OpenSubKey(key))
            {
                var value = registryKey?.GetValue(name);
                return value is T typed ? typed : default;
            }
        }

        public void Set<T>(RegistryType registryType, string key, string name, T value)
        {
            using (var registryKey = Root(registryType).CreateSubKey(key))
            {
                registryKey.SetValue(name ?? string.Empty, value);
            }
        }

        public void Delete(RegistryType registryType, string key)
            => Root(registryType).DeleteSubKeyTree(key, throwOnMissingSubKey: false);

        private static RegistryKey Root(RegistryType registryType)
        {
            switch (registryType)
            {
                case RegistryType.HKLM: return Registry.LocalMachine;
                case RegistryType.HKCU: return Registry.CurrentUser;
                case RegistryType.HKCR: return Registry.ClassesRoot;
                default: throw new ArgumentOutOfRangeException(nameof(registryType));
            }
        }
    }
}
