/*
 * Holds constant format strings for not-found error messages, each filling placeholder {0} with
 * one argument.
 */
namespace UiPath.SAP.SolutionManager.CommandLine
{
    public class ErrorMessages
    {
        public const string RegasmMissing = "Microsoft.NET Framework Assembly Registration Utility not found: {0}";
        public const string COMMissing = "SAP Solution Manager COM interface not found: {0}";
    }
}
