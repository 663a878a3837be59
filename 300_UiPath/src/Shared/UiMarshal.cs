using System.Runtime.InteropServices;

namespace UiPath.Shared
{
    /// <summary>
    /// The running instance of a COM server registered under a ProgID (throws a COMException when none is running).
    /// </summary>
    internal static class UiMarshal
    {
        public static object GetActiveObject(string progId) => Marshal.GetActiveObject(progId);
    }
}
