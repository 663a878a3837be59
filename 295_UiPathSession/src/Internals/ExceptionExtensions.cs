using System.ComponentModel;
using Windows.Win32.Foundation;

namespace UiPath.Session.Internals;

internal static class ExceptionExtensions
{
    private const int NetworkUnreachableHResult = unchecked((int)0x80070000) | (int)WIN32_ERROR.ERROR_NETWORK_UNREACHABLE;

    /// <summary>
    /// True for a NetworkUnreachableException, or a Win32 error 1231 given as a native error code
    /// or as its HRESULT, here or in an inner exception.
    /// </summary>
    public static bool IsNetworkUnreachable(this Exception exception) => exception switch
    {
        null => false,
        NetworkUnreachableException => true,
        Win32Exception { NativeErrorCode: (int)WIN32_ERROR.ERROR_NETWORK_UNREACHABLE } => true,
        { HResult: NetworkUnreachableHResult } => true,
        _ => exception.InnerException.IsNetworkUnreachable()
    };
}
