/*
 * Declares the kernel32 imports for loading a native library, resolving an exported function by
 * name and freeing the library. It also declares two delegate types that marshal to or from cdecl
 * function pointers: one takes a level and a Unicode message, and the other takes a BSTR runtime
 * version with a pointer.
 */
using System.Runtime.InteropServices;

namespace UiPath.ManagedDotNetHook
{
    static class NativeMethods
    {
        [DllImport("kernel32.dll")]
        static public extern nint LoadLibrary(string dllToLoad);

        /// <summary>
        /// SetLastError lets a failed lookup's error be read through Marshal.GetLastWin32Error.
        /// ANSI with ExactSpelling matches GetProcAddress, which exists only with an ANSI name.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        static public extern nint GetProcAddress(nint hModule, string procName);

        [DllImport("kernel32.dll")]
        static public extern bool FreeLibrary(nint hModule);
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public delegate void NativeTraceDelegate(int level, string msg);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SetExecutionCallbackDelegate(
        [MarshalAs(UnmanagedType.BStr)] string runtimeVersion,
        nint clbck);
}
