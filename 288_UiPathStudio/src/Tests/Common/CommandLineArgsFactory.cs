/*
 * Splits a command-line string into an argument array the way Windows splits it, and wires a
 * command-line handler into a resolved command-line service for tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UiPath.Studio.App.CommandLine;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Tests.Common
{
    public class CommandLineArgsFactory
    {
        /// <summary>
        /// Matches either a token containing a quoted section, which keeps its spaces, or a plain
        /// run of non-whitespace. For a "b c" d the matches are a, "b c" and d.
        /// </summary>
        private static readonly Regex RxWinArgs = new Regex(@"([^\s""]+""|((?<=\s|^)(?!""""(?!""))"")+)(""""|.*?)*""[^\s""]*|[^\s]+", RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.Singleline | RegexOptions.CultureInvariant);

        public static string[] Create(string args)
        {
            return EnumerateArguments(args).ToArray();
        }

        private static IEnumerable<string> EnumerateArguments(string args)
        {
            for (var m = RxWinArgs.Match(args); m.Success; m = m.NextMatch())
            {
                // Only outer quotes are trimmed, so "b c" becomes b c while quotes inside a token
                // stay.
                yield return m.Value.Trim('"');
            }
        }

        public static (ICommandLineService, T, string[]) CreateHandler<T, U>(string group, U verbArgs, IServiceLocator serviceLocator) where T : ICommandLineHandler
        {
            var handler = serviceLocator.ResolveType<T>();
            var commandLine = CommandLineHelper.FormatCommandLine(group, verbArgs);
            var args = Create(commandLine);
            var commandLineService = serviceLocator.ResolveType<ICommandLineService>();
            // The handler is registered before returning so the caller can pass args straight to
            // the service.
            commandLineService.Register(handler);
            return (commandLineService, handler, args);
        }
    }
}
