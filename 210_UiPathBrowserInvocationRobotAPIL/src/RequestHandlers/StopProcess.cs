/*
 * Stops the robot process named by the robotProcessId query value through
 * IRobotProcess.StopProcess, then replies 200 with an empty string payload in the response
 * envelope. Any exception from the stop call is logged and returned as 400 with its message.
 * Unauthorized requests get no reply from this handler.
 */
using System;
using Newtonsoft.Json;
using UiPath.BrowserInvocation.RobotAPI.Listener.Interfaces;
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Utilities;
using System.Net;
using System.Reflection;
using UiPath.BrowserInvocation.RobotAPI.Listener.Model;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.RequestHandlers {
    public class StopProcess : RobotApiBaseHandler
    {
        private readonly IRobotProcess _robotProcess;
        private readonly IRobotApiRequestAuthorizer _requestAuthorizer;
        private readonly string _uri = "StopProcess";

        public StopProcess( IRobotProcess robotProcess,
                            IRobotApiRequestAuthorizer requestAuthorizer)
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
                    // A missing query value is passed on to StopProcess as null.
                    string processId = context.Request.QueryString["robotProcessId"];
                    _robotProcess.StopProcess(processId);
                    // string.Empty still goes through ResponseResult, so the body is a JSON
                    // envelope rather than empty.
                    AddResponse(string.Empty, context, HttpStatusCode.OK);
                }
                catch (Exception ex)
                {
                    Log.Error<StopProcess>(ex, "Method:" + MethodInfo.GetCurrentMethod().Name);
                    AddResponse(new ErrorResponse(ex), context, HttpStatusCode.BadRequest);
                }
            }
    }

    public override string Name()
        {
            return _uri;
        }
    }
}
