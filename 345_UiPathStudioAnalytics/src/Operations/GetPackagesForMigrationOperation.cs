/*
 * A telemetry operation reported under the fixed name GetPackagesForMigrationOperation; its two
 * integer counts are marked as telemetry properties, and each stays zero until assigned.
 */
using TelemetryClient.Contracts.Attributes;

namespace UiPath.Studio.Analytics.Operations
{
    public class GetPackagesForMigrationOperation : StudioTelemetryOperation
    {
        public GetPackagesForMigrationOperation(string name = null) : base("GetPackagesForMigrationOperation")
        {
        }

        [TelemetryPropertyAttribute]
        public int LatestLocalPackagesCount { get; set; }

        [TelemetryPropertyAttribute]
        public int CoreMigrationDependenciesCount { get; set; }
    }
}
