using Microsoft.Win32;

namespace UiPath.Common.Helpers
{
    public static class RegistryHelper
    {
        /// <summary>
        /// A string value under HKEY_LOCAL_MACHINE, null when the key or the value is missing.
        /// </summary>
        public static string GetStringValueFromRegistry(string keyPath, string valueName)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                return key?.GetValue(valueName) as string;
            }
        }
    }
}
