/*
 * Start verb options for the CommandLine parser, with one required URL option given by its short
 * or long name.
 */
using CommandLine;

namespace UiPath.Studio.Plugin.AutomationGateway.Configuration
{
    [Verb(AutomationCli.Start, HelpText = "Enable automation and inspection")]
    public sealed class CommandLineAutomationStartOptions
    {
        [Option(AutomationCli.Url.ShortName, AutomationCli.Url.LongName, HelpText = AutomationCli.Url.HelpText, Required = true)]
        public string Uri { get; set; }
    }
}
