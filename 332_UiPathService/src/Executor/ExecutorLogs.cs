using System;
using System.Diagnostics;
using Newtonsoft.Json;
using UiPath.Activities.Contracts;
using UiPath.Models;

namespace UiPath.Executor
{
    /// <summary>
    /// What every log of a job carries: the job's id, its process and the version of its package.
    /// </summary>
    public class ExecutionInfoProvider
    {
        public Guid JobId { get; private set; }

        public string ProcessName { get; private set; }

        public string ProcessVersion { get; private set; }

        public void CopyFrom(JobModel job)
        {
            JobId = job.Id;
            ProcessName = job.ProjectName;
            ProcessVersion = job.WorkflowFile?.Version;
        }
    }

    /// <summary>
    /// The JSON form of a log line as the service sends it on: message, level, time and the job's properties.
    /// </summary>
    public static class JsonLogComposer
    {
        public static string ComposeJsonLog(LogMessage log, ExecutionInfoProvider execution) =>
            JsonConvert.SerializeObject(new
            {
                message = log.Message,
                level = log.EventType.ToString(),
                timeStamp = DateTime.UtcNow,
                jobId = execution.JobId,
                processName = execution.ProcessName,
                processVersion = execution.ProcessVersion,
            });
    }
}

