/*
 * Adds argument parsing, which reports success as a bool, to the command-line data provider.
 */
namespace UiPath.ClipboardAI.Services.CommandLine;
internal interface ICommandLineManager : ICommandLineDataProvider
{
    bool Parse(IEnumerable<string> args);
}
