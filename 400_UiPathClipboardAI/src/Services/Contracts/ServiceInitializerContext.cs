/*
 * Mutable holder for the single-instance app and the command-line data provider.
 */
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.CommandLine;

namespace UiPath.ClipboardAI.Services.Contracts
{
    internal class ServiceInitializerContext
    {
        public ISingleInstanceApp App { get; set; }

        public ICommandLineDataProvider CommandLine { get; set; }
    }
}
