/*
 * Command-line options for the repair process; all fields come from the base options.
 */
using CommandLine;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.WebServiceRepair.Shared.CLI
{
    public sealed class CliOptions : BaseCliOptions
    {
    }
}
