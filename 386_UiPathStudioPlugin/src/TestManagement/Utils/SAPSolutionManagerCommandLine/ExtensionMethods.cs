/*
 * Maps each SAP command-line ExitCode to its localized message from the strings resource, keeping
 * the enum member names as they are spelled.
 */
using UiPath.Studio.Plugin.TestManagement.LocalizationResources;

namespace UiPath.Studio.Plugin.TestManagement.Utils.SAPSolutionManagerCommandLine
{
    public static class ExtensionMethods
    {
        public static string ToLocalizedString(this ExitCode code)
        {
            // Because the last arm includes the discard, UnknownError, any value cast from an
            // undeclared integer, and any enum member not listed above all get the unknown-error
            // message.
            return code switch
            {
                ExitCode.Succes => strings.SAPCommandLine_ExitCodes_Succes,
                ExitCode.InvalidArguments => strings.SAPCommandLine_ExitCodes_InvalidArguments,
                ExitCode.RegasmNotFound => strings.SAPCommandLine_ExitCodes_RegasmNotFound,
                ExitCode.COMNotFound => strings.SAPCommandLine_ExitCodes_COMNotFound,
                ExitCode.ConfigFileUnavailable => strings.SAPCommandLine_ExitCodes_ConfigFileUnavailable,
                ExitCode.RegistrationFailed => strings.SAPCommandLine_ExitCodes_RegistrationFailed,
                ExitCode.UnregistrationFailed => strings.SAPCommandLine_ExitCodes_UnregistrationFailed,
                ExitCode.UnknownError or _ => strings.SAPCommandLine_ExitCodes_UnknownError
            };
        }
    }
}
