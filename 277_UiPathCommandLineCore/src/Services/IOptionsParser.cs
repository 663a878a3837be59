/*
 * Parses arguments and runs the command; notParsedFunc maps failed parses to an integer.
 */
using CommandLine;

namespace UiPath.CommandLine.Core.Services;
public interface IOptionsParser
{
    Task<int> RunOptions(string[] args, Func<ParserResult<object>, string, int> notParsedFunc);
}
