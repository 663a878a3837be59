/*
 * Defines error codes for initialization and cleanup, with Success at 0. It also defines a cdecl
 * delegate type that takes seven native pointers and returns a bool.
 */
using System.Runtime.InteropServices;

namespace UiPath.ManagedDotNetHook.Shared
{
    enum InitializationError
    {
        Success = 0,
        Unknown,
        NativeImport,
        /// <summary>
        /// The value 3 is skipped, so the codes are 0, 1, 2 and 4.
        /// </summary>
        CreateManagedCallback = 4
    }

    enum CleanupError
    {
        Success = 0,
        Unknown,
        NativeImport
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool ExecutionDelegate(
        nint assemblyPtr,
        nint typeNamePtr,
        nint methodNamePtr,
        nint argsPtr,
        nint outArgsPtr,
        nint resultValuePtr,
        nint errorMsgPtr);
}
