/*
 * Carries the robot licenses acquired and released in one change over the ABP event bus; a null
 * list becomes an empty array, so handlers can iterate both without null checks.
 */
using System.Collections.Generic;
using Abp.Events.Bus;
using UiPath.Orchestrator.Core.Model.License;

namespace UiPath.Orchestrator.Core.Events
{
    public sealed class RobotLicenseEventData : EventData
    {
        public RobotLicenseEventData(
            IReadOnlyList<UiRobotLicense> acquired,
            IReadOnlyList<UiRobotLicense> released)
        {
            AcquiredLicenses = acquired ?? System.Array.Empty<UiRobotLicense>();
            ReleasedLicenses = released ?? System.Array.Empty<UiRobotLicense>();
        }

        public IReadOnlyList<UiRobotLicense> AcquiredLicenses { get; }

        public IReadOnlyList<UiRobotLicense> ReleasedLicenses { get; }
    }
}
