/*
 * Event payload for one robot license log entry: tenant, robot type and optional robot id, scope,
 * slot count, and a start date with an optional end date.
 */
using System;
using Abp.Events.Bus;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Licensing.Enums;

namespace UiPath.Orchestrator.Core.Events
{
    public class RobotLicenseLogEventData : EventData
    {
        public int TenantId { get; set; }

        public RobotType RobotType { get; set; }

        public long? RobotId { get; set; }

        public LicenseScope Scope { get; set; }

        public int Slots { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
