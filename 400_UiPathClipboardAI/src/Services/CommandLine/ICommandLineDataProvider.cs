/*
 * Exposes parsed command-line data and an event raised when a command line is invoked.
 */
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services.CommandLine;
internal interface ICommandLineDataProvider
{
    event EventHandler<CommandLineEventArgs> CommandLineInvoked;

    ICommandLineData Data { get; }
}
