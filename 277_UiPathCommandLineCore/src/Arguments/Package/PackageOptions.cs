/*
 * Declares the option-less package verb; only its Verb attribute and IGroupOptions interface
 * matter.
 */
using CommandLine;

namespace UiPath.CommandLine.Core.Arguments.Package
{
    [Verb("package", HelpText = "Analyze, build, deploy, restore or delete packages.")]
    public class PackageOptions : IGroupOptions
    {
    }
}
