/*
 * Constant error texts for the InvokePowerShell activity. PowerShellRequiresCommand is a composite
 * format string, and its {0} is filled with a value that identifies the activity, for example
 * through string.Format.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using UiPath.Core.Activities;

namespace UiPath.Core.Activities
{
    public static class ErrorMessages
    {
        public const string ErrorOccursWhenInvokePowerShellCommand = "Errors occurred during the execution of PowerShell command. Check the FailReason and ErrorRecords properties of PowerShellExecutionException for more details.";
        public const string PowerShellRequiresCommand = "CommandText must be set before InvokePowerShell activity '{0}' can be used.";
        public const string PowerShellNotInstalled = "Windows PowerShell 1.0 is not installed, which is required by InvokePowerShell Activity.";
    }
}
