using System;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Licensing.Enums;

namespace UiPath.Orchestrator.Core.Model.License
{
    /// <summary>
    /// A licence held by a robot (a row of RobotLicenses): its kind, scope and slots, and when it
    /// was taken. RobotId is null for licences keyed by user or machine.
    /// </summary>
    public class UiRobotLicense
    {
        public long? RobotId { get; set; }

        public RobotType RobotType { get; set; }

        public LicenseScope Scope { get; set; }

        public int Slots { get; set; }

        public DateTime Timestamp { get; set; }

        public int TenantId { get; set; }
    }
}
