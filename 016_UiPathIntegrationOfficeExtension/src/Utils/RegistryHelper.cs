/*
 * Performs and logs registry value checks and writes against an IRegistryKey.
 * UpdateOrCreateRegistryValue first calls RegistryValueExists, which lists the key's value names,
 * but only to choose the log message. Both branches then write with the same SetValue call and the
 * given kind, which is String by default.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    internal class RegistryHelper
    {
        private readonly ILogWriter _logWriter;

        public RegistryHelper(ILogWriter logWriter)
        {
            // A null log writer is rejected here, so the later Trace calls can rely on having one.
            _logWriter = logWriter ?? throw new ArgumentNullException(nameof(logWriter));
        }

        public bool RegistryValueExists(IRegistryKey registryKey, string valueName)
        {
            if (registryKey == null)
            {
                throw new ArgumentNullException(nameof(registryKey));
            }
            _logWriter.Trace($"Check registry value exists {registryKey.Name} {valueName}");
            // The match uses the default ordinal, case-sensitive comparison of
            // Enumerable.Contains.
            return registryKey.GetValueNames().Contains(valueName);
        }

        public void UpdateOrCreateRegistryValue(IRegistryKey registryKey, string valueName, object value,
            RegistryValueKind propertyType = RegistryValueKind.String)
        {
            if (registryKey == null)
            {
                throw new ArgumentNullException(nameof(registryKey));
            }
            if (!RegistryValueExists(registryKey, valueName))
            {
                _logWriter.Trace($"Add registry value {registryKey} {valueName} with value {value}");
                registryKey.SetValue(valueName, value, propertyType);
                return;
            }

            _logWriter.Trace($"Update registry value {registryKey} {valueName} with value {value}");
            registryKey.SetValue(valueName, value, propertyType);
        }
    }
}
