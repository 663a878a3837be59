/*
 * Declares the command-line options shared by the server executables: a required pipe name under
 * -e and an optional culture under -l.
 */
using CommandLine;

namespace UiPath.Studio.DataBaseServer.Shared.Ipc
{
    public class BaseCliOptions
    {
        [Option('l', "lang", Required = false, HelpText = "Localization culture")]
        public string Culture { get; set; }

        [Option('e', "endpoint", Required = true, HelpText = "The name of the IPC pipe")]
        public string Endpoint { get; set; }
    }
}
