/*
 * Console abstraction: output and error writers, a cancellation event, and a Cancel method.
 */
namespace UiPath.CommandLine.Core.Utils;

public interface IConsole
{
    public TextWriter OutWriter { get; }
    public TextWriter ErrorWriter { get; }
    public event EventHandler CancellationRequested;
    public void Cancel();
}
