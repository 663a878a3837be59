/*
 * Event payload that reports whether one robot holds a license, with an optional timestamp and the
 * owning tenant.
 */
using System;

namespace UiPath.Core
{
    public class LicenseUpdatedEventData : TenantEventData
    {
        public LicenseUpdatedEventData(int tenantId)
        {
            TenantId = tenantId;
        }

        public long RobotId { get; set; }

        public bool HasLicense { get; set; }

        public DateTime? Timestamp { get; set; }
    }
}
