/*
 * A telemetry operation reported under the fixed name OpenProjectOperation; its one telemetry
 * property maps strings to integer counts and is null until assigned.
 */
using TelemetryClient.Contracts.Attributes;
using System.Collections.Generic;

namespace UiPath.Studio.Analytics.Operations
{
    public class OpenProjectOperation : StudioTelemetryOperation
    {
        public OpenProjectOperation(string name = null) : base("OpenProjectOperation")
        {
        }
        [TelemetryPropertyAttribute]
        public Dictionary<string, int> FilesCountByExtension { get; set; }
    }
}
