extern alias CoreIpc;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ChildSession.Client.UI;
using CoreIpc::UiPath.CoreIpc.NamedPipe;
using UiPath.Models;
using UiPath.Robot.Core.Processes;
using UiPath.Service.Api;
using UiPath.Shared.Threading;

namespace UiPath.ChildSession.Client
{
    public interface IChildSessionClient
    {
        Task<int> StartProcessInChildSession(StartProcessParameters processParameters, CancellationToken ct);
    }

    /// <summary>
    /// Opens the child session in its window, lets the child session service start, and has that
    /// service start processes in the child session.
    /// </summary>
    public class ChildSessionClient : IChildSessionClient
    {
        /// <summary>
        /// The named mutex whose existence allows the child session service to start.
        /// </summary>
        public const string AllowChildSessionServiceStarted = @"Global\AllowChildSessionServiceStarted";

        private readonly TaskScheduler _scheduler;
        private readonly PiPProcessObserver _processObserver = new PiPProcessObserver();
        private readonly Lazy<IChildSessionService> _childSessionService =
            new Lazy<IChildSessionService>(() => NamedPipeClient.CreateProxy<IChildSessionService>(Communication.RobotChildSessionServicesPipe()));
        private Mutex _allowServiceStarted;
        private SessionForm _sessionForm;

        /// <param name="scheduler">The scheduler of the thread that runs the session window.</param>
        public ChildSessionClient(TaskScheduler scheduler) => _scheduler = scheduler;

        public async Task<int> StartProcessInChildSession(StartProcessParameters processParameters, CancellationToken ct)
        {
            await _scheduler.Run(OpenSession);
            var processId = await _childSessionService.Value.StartProcess(processParameters.FileName, processParameters.Arguments, ct);
            _processObserver.Add(processId);
            Trace.TraceInformation($"ChildSession started {processParameters.FileName} as {processId}");
            return processId;
        }

        /// <summary>
        /// Runs on the window thread: the mutex is held for the client's lifetime, and a closed
        /// session window is opened and connected again.
        /// </summary>
        private void OpenSession()
        {
            _allowServiceStarted ??= new Mutex(false, AllowChildSessionServiceStarted);
            if (_sessionForm != null && !_sessionForm.IsClosed)
                return;
            _sessionForm = new SessionForm(_processObserver);
            _sessionForm.Connect();
        }
    }
}
