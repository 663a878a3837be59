using CommandLine;

namespace UiPath.Studio.Ipc.Shared
{
    /// <summary>
    /// The command line that every helper process takes: its UI culture and the pipe to serve.
    /// </summary>
    public class BaseCliOptions
    {
        [Option('l', "lang", Required = false, HelpText = "Localization culture")]
        public string Culture { get; set; }

        [Option('e', "endpoint", Required = true, HelpText = "The name of the IPC pipe")]
        public string Endpoint { get; set; }
    }
}
