/*
 * Option shared by every verb: an optional log file path to which Program redirects logging.
 */
using CommandLine;

namespace UiPath.Bootstrapper.CommandExecuter.Options
{
    class OptionsBase
    {
        [Option('l', "logFile", Required = false, HelpText = "Full path to the desired log file.")]
        public string LogFilePath { get; set; }
    }
}
