/*
 * Command-line options holding only the control-endpoint value, the IPC pipe name used for
 * control.
 */
using CommandLine;

namespace UiPath.Studio.Shell.ShellApplication;

public sealed class ControlEndpointOnlyOptions
{
    [Option("control-endpoint", HelpText = "The name of the IPC pipe for controlling Legacy Studio from Standard Studio")]
    public string ControlEndpoint { get; set; }
}
