/*
 * Implements ITerminalProcessFactory by passing every argument unchanged to
 * PseudoConsoleProcess.Start and returning whatever that call creates. The environment and
 * arguments are null when the caller omits them.
 */
using System.Collections.Generic;
using UiPath.Studio.Terminal.ConPTY;

namespace UiPath.Studio.Terminal
{
    public sealed class TerminalProcessFactory : ITerminalProcessFactory
    {
        public ITerminalProcess Start(
            string command,
            string workingDirectory,
            short columns,
            short rows,
            IReadOnlyDictionary<string, string> environment = null,
            IReadOnlyList<string> arguments = null)
        {
            return PseudoConsoleProcess.Start(
                command,
                workingDirectory,
                columns,
                rows,
                environment,
                arguments);
        }
    }
}
