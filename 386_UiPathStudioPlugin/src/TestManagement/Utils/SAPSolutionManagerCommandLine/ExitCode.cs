/*
 * Process exit codes of the registration tool; zero is Succes, which RegisterCOMComponent treats
 * as the only success value.
 */
namespace UiPath.Studio.Plugin.TestManagement.Utils.SAPSolutionManagerCommandLine
{
    public enum ExitCode : int
    {
        Succes = 0,
        InvalidArguments = 1,
        RegasmNotFound = 2,
        COMNotFound = 3,
        ConfigFileUnavailable = 4,
        RegistrationFailed = 5,
        UnregistrationFailed = 6,
        UnknownError = 10
    }
}
