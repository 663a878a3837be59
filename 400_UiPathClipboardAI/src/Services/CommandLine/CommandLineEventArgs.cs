/*
 * Event arguments that carry the parsed command-line data to subscribers of CommandLineInvoked.
 */
using System;
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services.CommandLine;

internal class CommandLineEventArgs : EventArgs
{
    public CommandLineEventArgs(ICommandLineData data)
    {
        CommandLineData = data;
    }

    public ICommandLineData CommandLineData { get; }
}
