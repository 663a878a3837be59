/*
 * Lists the robot processes available through IRobotProcess to an authorized caller, inside the
 * shared JSON response envelope. A failure while fetching is logged and reported as 500 with the
 * exception message, whereas InvokeRobot, JobStatus and StopProcess use 400 for caught errors.
 * Unauthorized requests get no reply from this handler.
 */
using System;
using System.Net;
using System.Reflection;
using UiPath.BrowserInvocation.RobotAPI.Listener.Interfaces;
using UiPath.BrowserInvocation.RobotAPI.Listener.Model;
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.RequestHandlers
{
    public class RobotProcesses : RobotApiBaseHandler
    {
        private readonly IRobotProcess _robotProcess;
        private readonly IRobotApiRequestAuthorizer _requestAuthorizer;
        private readonly string _path = "RobotProcesses";

        public RobotProcesses(IRobotProcess robotProcess, IRobotApiRequestAuthorizer requestAuthorizer)
        {
            _robotProcess = robotProcess;
            _requestAuthorizer = requestAuthorizer;
        }
        public override void Handle(IHttpListenerContext context)
        {
            if (_requestAuthorizer.AuthorizeRequest(context))
            {
                try
                {
                    // No filtering happens here: the whole collection returned by GetProcesses is
                    // serialized as is.
                    var processes = _robotProcess.GetProcesses();
                    AddResponse(processes, context, System.Net.HttpStatusCode.OK);
                }
                catch (Exception ex)
                {
                    Log.Error<RobotProcesses>(ex, "Method:" + MethodInfo.GetCurrentMethod().Name);
                    AddResponse(new ErrorResponse(ex), context, HttpStatusCode.InternalServerError);
                }
            }

        }

        public override string Name()
        {
            return _path;
        }

    }
}
