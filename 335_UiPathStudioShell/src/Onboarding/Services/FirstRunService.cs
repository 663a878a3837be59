/*
 * Decides once per process whether Studio is on its first run by reading the FirstRunUsed value
 * through RegistryHelper, and records the first run as done. IsFirstRun is cached by a Lazy and
 * never changes after the first read, while VolatileIsFirstRun reflects ClearFirstRun at once.
 */
using System;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Settings;
using UiPath.Studio.Contracts;
using UiPath.Studio.Shell.Onboarding.Utils;

namespace UiPath.Studio.Shell.Onboarding.Services
{
    internal class FirstRunService : IFirstRunService
    {
        internal const string RegistryKeyName = "FirstRunUsed";

        private readonly RegistryHelper _registryHelper;
        private readonly Lazy<bool> _isFirstRun; 

        /// <summary>
        /// Null until the registry is read or the run is cleared; GetIsFirstRun fills it as a side
        /// effect.
        /// </summary>
        private bool? _volatileIsFirstRun;

        public FirstRunService(IRegistryService registryService)
        {
            _registryHelper = new RegistryHelper(registryService);
            _isFirstRun = new Lazy<bool>(GetIsFirstRun);
        }

        public bool VolatileIsFirstRun => _volatileIsFirstRun ?? IsFirstRun;

        public bool IsFirstRun => _isFirstRun.Value;

        public void ClearFirstRun()
        {
            if (_isFirstRun.Value)
            {
                try
                {
                    _volatileIsFirstRun = false;
                    _registryHelper.SetRegistryKey(RegistryKeyName, true);
                }
                catch (Exception ex)
                {
                    ex.Trace("FirstRunService");
                }
            }
        }

        private bool GetIsFirstRun()
        {
            try
            {
                var isFirstRun = false;
                if (_registryHelper.TryGetRegistryValue(RegistryKeyName, out var registryValue))
                {
                    // The local holds the parsed FirstRunUsed flag, so a missing, null or
                    // unparsable value leaves it false and yields a first run, while a stored true
                    // yields false.
                    bool.TryParse(registryValue?.ToString(), out isFirstRun);
                }

                _volatileIsFirstRun = !isFirstRun;

                return _volatileIsFirstRun.Value;
            }
            catch (Exception ex)
            {
                ex.Trace("GetIsFirstRun");
            }
            // A registry failure counts as not a first run.
            return false;
        }
    }
}
