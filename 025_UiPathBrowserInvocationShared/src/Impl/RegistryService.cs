/*
 * Reads one value from the 32-bit view of HKEY_CLASSES_ROOT and casts it to T. A missing key gives
 * default(T). Any failure, such as a wrong type or a missing value for a value-type T, is logged
 * and also gives default(T).
 */
using System;
using Microsoft.Win32;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.Shared.Impl
{
    public class RegistryService : IRegistryService
    {
        public T Get<T>(string key, string name)
        {
            try
            {
                using (var localHive = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry32))
                {
                    using (var k = localHive.OpenSubKey(key))
                    {
                        if (k != null)
                        {
                            return (T)k.GetValue(name);
                        }
                    }
                }
            }
    #pragma warning disable 168
            catch (Exception ex)
            {
                Log.Error<RegistryService>(ex);
            }
    #pragma warning restore 168

            return default(T);
        }
    }
}
