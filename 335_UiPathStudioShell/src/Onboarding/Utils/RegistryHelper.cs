/*
 * Wraps IRegistryService reads and writes under HKLM, defaulting to the SOFTWARE\UiPath key, and
 * turns any exception into a trace and a false result.
 */
using System;
using UiPath.Shared;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Shell.Onboarding.Utils
{
    public class RegistryHelper
    {
        internal const string UipathRegistryLocation = @"SOFTWARE\UiPath";

        private readonly IRegistryService _registryService;

        public RegistryHelper(IRegistryService registryService)
        {
            _registryService = registryService;
        }

        public bool SetRegistryKey(string registryKeyName, object value, string registryLocation = UipathRegistryLocation)
        {
            try
            {
                _registryService.Set(RegistryType.HKLM, registryLocation, registryKeyName, value);
                return true;
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
            return false;
        }

        public bool TryGetRegistryValue(string registryKeyName, out object registryValue, string registryLocation = UipathRegistryLocation)
        {
            registryValue = null;
            try
            {
                registryValue = _registryService.Get<object>(RegistryType.HKLM, registryLocation, registryKeyName);
                // True means only that Get did not throw; the value may still be null, so callers
                // must check it, as FirstRunService does by parsing defensively.
                return true;
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
            return false;
        }
    }
}
