// Stands in for the Win32 interop code that a source generator writes from the Windows metadata
// (not served here): only the error code that this part reads.
namespace Windows.Win32.Foundation;

internal enum WIN32_ERROR : uint
{
    ERROR_NETWORK_UNREACHABLE = 1231U,
}
