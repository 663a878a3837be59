/*
 * Persists a robot's heartbeat state through the heartbeat repository and announces the change on
 * the event bus once the surrounding unit of work completes. UpdateStatesAsync writes first and
 * then registers handlers on the current unit of work's Completed event. As a result,
 * SessionUpdatedEventData, and JobStateUpdatedEventData when a job is given, are raised only after
 * the changes are committed.
 */
using Abp.Events.Bus;
using System.Threading.Tasks;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model;
using UiPath.Core.Model.Heartbeat;

namespace UiPath.Core.Services
{
    public class HeartbeatManager : DomainServiceBase
    {
        public IEventBus EventBus { get; set; }

        private readonly IHeartbeatRepository _heartbeatRepository;

        public HeartbeatManager(IHeartbeatRepository heartbeatRepository)
        {
            _heartbeatRepository = heartbeatRepository;
            // NullEventBus makes triggering a no-op until a real bus is assigned to the property.
            EventBus = NullEventBus.Instance;
        }

        public async Task<HeartbeatData> GetHeartbeatDataAsync(string robotKey, System.Guid jobKey)
        {
            var data = await _heartbeatRepository.GetHeartbeatDataAsync(robotKey, jobKey);

            return data;
        }

        public async Task UpdateStatesAsync(HeartbeatData heartbeatData, RobotStatus robotStatus, UiJob job)
        {
            await _heartbeatRepository.UpdateStatesAsync(heartbeatData, robotStatus, job);
            // This needs an active unit of work. The handler captures the objects, not their
            // values, so the properties are read when Completed fires rather than when this line
            // runs.
            UnitOfWorkManager.Current.Completed += (sender, args) =>
            {
                EventBus.Trigger<SessionUpdatedEventData>(new SessionUpdatedEventData(heartbeatData.TenantId)
                {
                    SessionId = heartbeatData.SessionId,
                    ReportingTime = robotStatus.ReportingTime,
                    RobotId = heartbeatData.RobotId,
                    State = robotStatus.RobotState.ToString()
                });
            };

            // When the job is null, only the session event is raised.
            if (job != null)
            {
                UnitOfWorkManager.Current.Completed += (sender, args) =>
                {
                    EventBus.Trigger(new JobStateUpdatedEventData(job.TenantId)
                    {
                        JobId = job.Id,
                        State = job.State.ToString(),
                        StartTime = job.StartTime,
                        EndTime = job.EndTime
                    });
                };
            }
        }
    }
}
