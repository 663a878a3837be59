/*
 * Settable options for one generation run: the package path, name and version, the target
 * framework and the output path.
 */
using UiPath.Shared;

namespace UiPath.CodedWorkflowsApiGenerator.Options
{
    public class ApiGeneratorOptions
    {
        public string PackagePath { get; set; }
        public TargetFramework TargetFramework { get; set; }
        public string OutputPath { get; set; }
        public string PackageVersion { get; set; }
        public string PackageName { get; set; }
    }
}
