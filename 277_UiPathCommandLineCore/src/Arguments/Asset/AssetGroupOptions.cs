/*
 * Registers an "asset" verb for the CommandLineParser library that declares no options of its own.
 */
using CommandLine;

namespace UiPath.CommandLine.Core.Arguments.Asset
{
    [Verb("asset", HelpText = "Manage Orchestrator assets.")]
    public class AssetGroupOptions : IGroupOptions
    {

    }
}
