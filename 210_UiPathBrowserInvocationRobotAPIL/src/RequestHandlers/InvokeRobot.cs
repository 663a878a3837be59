/*
 * Starts the robot process named by the robotProcessId query value, passes the JSON request body
 * as its input arguments, and answers with the new job's id. The process key is matched
 * case-insensitively against IRobotProcess.GetProcesses, and a failed match produces 404 with an
 * ErrorResponse. Any exception, including a body that fails to parse, is logged and returned as
 * 400. Unauthorized requests get no reply from this handler.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Net;
using UiPath.BrowserInvocation.Shared.Utilities;

using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.BrowserInvocation.RobotAPI.Listener.Interfaces;
using UiPath.BrowserInvocation.RobotAPI.Listener.Model;
using UiPath.BrowserInvocation.Shared.Interfaces;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.RequestHandlers {
    public class InvokeRobot : RobotApiBaseHandler
    {
        private readonly IRobotProcess _robotProcess;
        private readonly IRobotApiRequestAuthorizer _requestAuthorizer;
        private readonly string _path = "InvokeRobot";

        public InvokeRobot(IRobotProcess robotProcess, IRobotApiRequestAuthorizer requestAuthorizer)
        {
            _robotProcess = robotProcess;
            _requestAuthorizer = requestAuthorizer;           
        }

        public override void Handle(IHttpListenerContext context)
        {
            if(_requestAuthorizer.AuthorizeRequest(context))
            {
                try
                {                
                    var robotProcessId = context.Request.QueryString["robotProcessId"];
                    // The body is read before the process lookup, so malformed JSON fails with 400
                    // even when the process id is unknown.
                    var arguments = GetArguments(context);
                    var process = _robotProcess.GetProcesses().FirstOrDefault(p => string.Equals(p.Key, robotProcessId, StringComparison.InvariantCultureIgnoreCase));
                    
                    // A null job makes job?.Id.ToString() null, so the check below falls through
                    // to the 404 branch.
                    var job = process != null ? _robotProcess.StartProcess(process, arguments) : null;
                    if (!string.IsNullOrEmpty(job?.Id.ToString()))
                        AddResponse(new { jobId = job.Id},context, System.Net.HttpStatusCode.OK);
                    else
                        AddResponse(new ErrorResponse(new Exception($"Robot process {robotProcessId} not found")), context, HttpStatusCode.NotFound);
                }
                catch (Exception ex)
                {
                    Log.Error<InvokeRobot>(ex, "Method:" + MethodInfo.GetCurrentMethod().Name);
                    AddResponse(new ErrorResponse(ex), context, HttpStatusCode.BadRequest);
                }
            }
            
        }

        public override string Name()
        {
            return _path;
        }


        /// <summary>
        /// Reads the whole body with the request's content encoding and deserializes it into a
        /// name-to-value dictionary. Both readers are disposed afterwards, which also closes the
        /// request input stream. Any read or parse failure is logged and rethrown as a plain
        /// ArgumentException, so the caller's 400 reply carries only that generic message.
        /// </summary>
        private Dictionary<string, object> GetArguments(IHttpListenerContext context)
        {
            try
            {
                using (Stream receiveStream = context.Request.InputStream)
                using (var reader = new StreamReader(receiveStream, context.Request.ContentEncoding))
                {
                    string raw = reader.ReadToEnd();
                    return JsonConvert.DeserializeObject<Dictionary<string, object>>(raw);
                }
            }
            catch (Exception ex)
            {
                Log.Error<InvokeRobot>(ex, "Method:" + MethodInfo.GetCurrentMethod().Name);
                throw new ArgumentException("Argument exception");
            }
        }
    }
}
