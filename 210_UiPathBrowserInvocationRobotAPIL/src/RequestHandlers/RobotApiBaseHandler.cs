/*
 * Gives the robot handlers one way to reply: set the HTTP status, wrap the payload in
 * ResponseResult, serialize it to JSON, and hand the text to the base class's string AddResponse.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Model;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.RequestHandlers
{
    public abstract class RobotApiBaseHandler : RequestHandlerBase
    {
        protected RobotApiBaseHandler() { }

        protected virtual void AddResponse(Object response, IHttpListenerContext context, HttpStatusCode statusCode = HttpStatusCode.OK)
        {
            context.Response.StatusCode = (int)statusCode;
            AddResponse(JsonConvert.SerializeObject(new ResponseResult<object>(response)), context);
        }
    }
}
