/*
 * Event payload that carries one job's id, state text and optional start and end times, tagged
 * with the tenant that owns the job.
 */
namespace UiPath.Core
{
    public class JobStateUpdatedEventData : TenantEventData
    {
        public JobStateUpdatedEventData(int tenantId)
        {
            TenantId = tenantId;
        }

        public long JobId { get; set; }

        public string State { get; set; }

        public System.DateTime? StartTime { get; set; }

        public System.DateTime? EndTime { get; set; }

        public bool IsNew { get; set; }
    }
}
