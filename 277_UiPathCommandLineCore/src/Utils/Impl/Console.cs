/*
 * Holds replaceable output and error writers, and raises CancellationRequested when Cancel is
 * called. With no subscribers, Cancel does nothing.
 */
namespace UiPath.CommandLine.Core.Utils.Impl;

public class Console : IConsole
{
    public Console(TextWriter outWriter, TextWriter errorWriter)
    {
        OutWriter = outWriter;
        ErrorWriter = errorWriter;
    }

    public event EventHandler? CancellationRequested;

    public TextWriter OutWriter { get; set; }
    public TextWriter ErrorWriter { get; set; }

    public void Cancel()
    {
        CancellationRequested?.Invoke(this, new EventArgs());
    }
}
