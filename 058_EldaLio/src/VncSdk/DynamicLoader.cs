using System;
using System.Runtime.InteropServices;

namespace EldaLio.VncSdk
{
    /// <summary>
    /// Resolves the SDK's exported C functions. The native library (vncsdk: libvncsdk.so,
    /// vncsdk.dll or libvncsdk.dylib, beside the program or on the system's library path) is
    /// loaded once, on the first lookup.
    /// </summary>
    internal static class DynamicLoader
    {
        private const string LibraryName = "vncsdk";

        private static readonly object LoadLock = new object();
        private static IntPtr LibraryHandle;

        internal static IntPtr LoadFunction(string name)
        {
            lock (LoadLock)
            {
                if (LibraryHandle == IntPtr.Zero)
                    LibraryHandle = NativeLibrary.Load(LibraryName, typeof(DynamicLoader).Assembly, null);
            }
            return NativeLibrary.GetExport(LibraryHandle, name);
        }
    }
}
