/*
 * Typed registry readers that return the caller's default when a value is missing or stored with
 * another type, so callers never receive a wrong-typed object.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;

namespace UiPath.RemoteControl.Process
{
    [ExcludeFromCodeCoverage]
    internal static class RegistryKeyExtensions
    {
        public static int GetInt32(this RegistryKey key, string name, int defaultValue)
        {
            object registryValue = key.GetValue(name, defaultValue);
            // Only a DWORD value comes back as an int; a string or QWORD value fails this match
            // and falls back.
            if (registryValue is int val)
            {
                return val;
            }
            return defaultValue;
        }

        public static byte[] GetByteArray(this RegistryKey key, string name)
        {
            // A missing value yields a zero-length array rather than null.
            return key.GetByteArray(name, Array.Empty<byte>());
        }

        public static byte[] GetByteArray(this RegistryKey key, string name, byte[] defaultValue)
        {
            return key.GetValue(name, defaultValue) is byte[] registryValue ? registryValue : defaultValue;
        }
    }
}
