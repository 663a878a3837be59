using System.Collections.Generic;
using TelemetryClient.Contracts.Attributes;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Analytics.Operations
{
    /// <summary>
    /// A restore of a package operation: the packages (id and version) it was asked for. The name argument is
    /// ignored, as in the other operations.
    /// </summary>
    public sealed class RestoreNugetPackagesOperation : StudioTelemetryOperation
    {
        public RestoreNugetPackagesOperation(string name = null) : base(nameof(RestoreNugetPackagesOperation))
        {
        }

        [TelemetryPropertyAttribute]
        public IReadOnlyDictionary<string, string> ProjectPackages => _projectPackages;
        private readonly Dictionary<string, string> _projectPackages = new Dictionary<string, string>();

        public void SetProjectPackages(IEnumerable<ProjectPackage> projectPackages)
        {
            foreach (var package in projectPackages)
                _projectPackages[package.Id] = package.Version;
        }
    }
}
