/*
 * Converts an integer exit code to ExitCode, and any value not declared in the enum gives
 * UnknownError.
 */
using System;

namespace UiPath.Studio.Plugin.TestManagement.Utils.SAPSolutionManagerCommandLine
{
    public static class ExitCodeHelper
    {
        public static ExitCode FromInt(int value)
        {
            if (Enum.IsDefined(typeof(ExitCode), value))
            {
                return (ExitCode)value;
            }

            return ExitCode.UnknownError;
        }
    }
}
