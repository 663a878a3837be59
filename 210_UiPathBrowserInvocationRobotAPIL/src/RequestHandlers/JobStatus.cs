/*
 * Reports a job's state, pending status messages, output and error for the jobId query value. The
 * job is fetched by Guid from IRobotProcess. ToJobResponse reads the status through
 * RobotJob.ReadStatus, which empties the queue, so each poll returns only messages added since the
 * previous poll. A missing or malformed jobId makes Guid.Parse throw, which is logged and returned
 * as 400.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using UiPath.BrowserInvocation.Shared.Utilities;
using System.Reflection;
using UiPath.BrowserInvocation.RobotAPI.Listener.Interfaces;
using UiPath.BrowserInvocation.RobotAPI.Listener.Model;
using UiPath.BrowserInvocation.Shared.Interfaces;
using Task = System.Threading.Tasks.Task;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.RequestHandlers {
    public class JobStatus : RobotApiBaseHandler
    {
        private readonly IRobotProcess _robotProcess;
        private readonly IRobotApiRequestAuthorizer _requestAuthorizer;
        private readonly string _uri = "JobStatus";

        public JobStatus(IRobotProcess robotProcess, IRobotApiRequestAuthorizer requestAuthorizer)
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
                    string jobId = context.Request.QueryString["jobId"];
                    var job = _robotProcess.GetJob(Guid.Parse(jobId));
                    AddResponse(ToJobResponse(job), context, HttpStatusCode.OK);
                }
                catch (Exception ex)
                {
                    Log.Error<JobStatus>(ex, "Method:" + MethodBase.GetCurrentMethod().Name);
                    AddResponse(new ErrorResponse(ex), context, HttpStatusCode.BadRequest);
                }
            }
        }

        public override string Name()
        {
            return _uri;
        }

        /// <summary>
        /// If GetJob returns null, reading job.State throws, and the catch in Handle turns that
        /// into a 400 reply.
        /// </summary>
        private object ToJobResponse(RobotJob job)
        {
            return new
            {
                State = job.State,
                Status = job.ReadStatus(),
                Output = job.Output,
                Error = job.Error
            };
        }
    }
}
