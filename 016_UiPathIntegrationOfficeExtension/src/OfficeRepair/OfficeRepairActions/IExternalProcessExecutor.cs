/*
 * Runs an external process, optionally elevated, and returns an int result.
 */
using System.Diagnostics;

namespace UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions
{
    internal interface IExternalProcessExecutor
    {
        int ExecuteProcess( ProcessStartInfo processInfo, bool runAsAdmin );
    }
}
