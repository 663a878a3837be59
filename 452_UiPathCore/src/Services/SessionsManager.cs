/*
 * Keeps one session record per robot, up to date from batches of reported robot states.
 * UpdateAsync finds each robot's session by robot key and updates its state and reporting time. A
 * robot without a session gets one through AddNewSession and CreateAsync. Each create or update
 * registers a handler on the current unit of work that raises SessionUpdated only after that unit
 * completes. The sessions returned count as alerts: new sessions, moves into Disconnected, and
 * Disconnected to Available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Domain.Entities;
using Abp.Events.Bus;
using Abp.Runtime.Session;
using Abp.Timing;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model;

namespace UiPath.Core.Services
{
    public class SessionsManager : EntityManager<UiSession>

    {
        /// <summary>
        /// Used only to resolve a reported robot key to a robot when a session has to be created.
        /// </summary>
        private readonly IUiPathRepository<UiRobot> _robotsRepo;

        public IEventBus EventBus { get; set; }

        public SessionsManager(IUiPathRepository<UiSession> sessionsRepository, IUiPathRepository<UiRobot> robotsRepo)
            : base(sessionsRepository)
        {
            // A do-nothing event bus stays in place until a real one is assigned to the property.
            EventBus = NullEventBus.Instance;
            _robotsRepo = robotsRepo;
        }

        public override async Task<long> CreateAsync(UiSession entity)
        {
            // Clears the navigation property so only RobotId links the new row to its robot; the
            // session returned by AddNewSession therefore has Robot set to null.
            entity.Robot = null;
            // The insert runs first so its id is known; the subscription below dereferences
            // Current directly, so an ambient unit of work is required, and the event is sent only
            // when that unit completes.
            var id = await base.CreateAsync(entity);

            //swe need to invoke the asp.net signalr event after the transaction finished! otherwise the ui would not find the session ..
            UnitOfWorkManager.Current.Completed += (sender, args) =>
            {
                // IsNew true marks this event as a creation, unlike the update event below.
                EventBus.Trigger(new SessionUpdated
                {
                    SessionId = id,
                    ReportingTime = entity.ReportingTime,
                    RobotId = entity.RobotId,
                    State = entity.State.ToString(),
                    IsNew = true
                });
            };
            return id;
        }

        /// <summary>
        /// A null batch returns an empty list; an error on one status is logged, and the loop moves
        /// on to the next robot.
        /// </summary>
        public async Task<IEnumerable<UiSession>> UpdateAsync(IEnumerable<RobotStatus> robotsStatus,DateTime reportingTime)
        {
            var alertedSessions = new List<UiSession>();
            if (robotsStatus == null)
                return alertedSessions;
            foreach (var robotStatus in robotsStatus)
            {
                try
                {
                    // A key that is not a GUID throws FormatException here, so that status is
                    // logged and skipped.
                    Guid.Parse(robotStatus.RobotKey);

                    // Loads sessions with their Robot included and matches on the robot's key.
                    var existingSession = FindAll(new[] { "Robot" }, false).FirstOrDefault(s => s.Robot.Key == robotStatus.RobotKey);
                    if (existingSession == null)
                    {

                        // Every created session is returned as an alert; an unknown robot key
                        // yields null and adds nothing.
                        var newSession = await AddNewSession(robotStatus);
                        if (newSession != null)
                        {
                            alertedSessions.Add(newSession);
                        }
                    }
                    else
                    {
                        // The previous state is kept to judge the transition after the update.
                        var oldState = existingSession.State;
                        existingSession.State = robotStatus.RobotState;
                        existingSession.ReportingTime = reportingTime;
                        await UpdateAsync(existingSession);
                        //we need to invoke the asp.net signalr event after the transaction finished! otherwise the ui would not find the session ..
                        UnitOfWorkManager.Current.Completed += (sender, args) =>
                        {
                            // existingSession is the per-iteration loop variable, so each handler
                            // reports its own session's values as they stand when the unit
                            // completes.
                            EventBus.Trigger(new SessionUpdated
                            {
                                SessionId = existingSession.Id,
                                ReportingTime = existingSession.ReportingTime,
                                RobotId = existingSession.RobotId,
                                State = existingSession.State.ToString()
                            });
                        };
                        
                        //disconnected => if there was a connected state before, it means that this is an alert.
                        //we don't send alerts for situations like Disconnected -> Checking or Busy ->Checking or no Alert for Unknown=>Disconnected
                        if (robotStatus.RobotState == Enums.RobotState.Disconnected || (oldState == Enums.RobotState.Disconnected && robotStatus.RobotState == Enums.RobotState.Available))
                        {
                            // Any new Disconnected state alerts whatever the old state, as does
                            // Disconnected to Available; Available to Available does not.
                            alertedSessions.Add(existingSession);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                }
            }
            return alertedSessions;
        }

        private async Task<UiSession> AddNewSession(RobotStatus robotStatus)
        {

            // An unknown key is logged and returns null, so no session is created.
            var robot = _robotsRepo.GetQuery().FirstOrDefault(r => r.Key == robotStatus.RobotKey);
            if (robot == null)
            {
                Logger.Warn(string.Format("Invalid robot key {0}", robotStatus.RobotKey));
                return null;
            }
            // Stamped with Clock.Now, not the reportingTime passed to UpdateAsync.
            var newSession = new UiSession
            {
                Robot = robot,
                RobotId = robot.Id,
                State = robotStatus.RobotState,
                ReportingTime = Clock.Now
            };
            // CreateAsync clears Robot and raises the new-session event once the unit of work
            // completes.
            await CreateAsync(newSession);
            return newSession;
        }
    }
}
