/*
 * Minimizes the process's console window through Win32 calls, and logs a warning instead of
 * throwing when that fails.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace UiPath.RemoteDebugging.Agent.Common;

public static class MinimizeHelper
{
    private const int SW_MINIMIZE = 6;

    [DllImport("kernel32.dll")]
    private static extern IntPtr GetConsoleWindow();
    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    public static void Minimize()
    {
        try
        {
            // The catch keeps a failed native call, such as a missing DLL, from stopping the
            // agent.
            ShowWindow(GetConsoleWindow(), SW_MINIMIZE);
        }
        catch (Exception ex)
        {
            Trace.TraceWarning($"Unable to hide console window. It might interfere with workflow execution: {ex}");
        }
    }
}
