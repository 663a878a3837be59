/*
 * Messages exchanged between the service and job executors. AvailableMsg asks for the JobModel of
 * a job and receives it as its Response. ExecutorCompleted reports a JobResult, and ExecutorLogMsg
 * carries one log line tagged with the executor's id. Two further messages open or remove a
 * persistence file for a job instance.
 */
using System;
using UiPath.Activities.Contracts;
using UiPath.Models;
using UiPath.NuGet;
using UiPath.Service.Core;

namespace UiPath.Service.Messages
{
    public class AvailableMsg : ResponseMessage<JobModel>
    {
        /// <summary>
        /// identity and executorPid are optional; callers that omit them leave Identity null and
        /// ExecutorPid 0.
        /// </summary>
        public AvailableMsg(Guid jobId, IExecutorContractCallback callback, ImpersonableIdentity identity = null, int executorPid = 0)
        {
            ExecutorPid = executorPid;
            JobId = jobId;
            Callback = callback;
            Identity = identity;
        }

        public Guid JobId { get; }

        public IExecutorContractCallback Callback { get; }

        public ImpersonableIdentity Identity { get; }

        public int ExecutorPid { get; }
    }

    public class ExecutorCompleted : IMessage
    {
        public JobResult Result { get; }

        public ExecutorCompleted(JobResult result)
        {
            Result = result;
        }
    }

    public class ExecutorLogMsg : ValueMessage<string>
    {
        public ExecutorLogMsg(Guid executorId, string msg) : base(msg)
        {
            ExecutorId = executorId;
        }

        public Guid ExecutorId { get; private set; }
    }

    public class OpenPersistenceFileMessage : IMessage
    {
        public OpenPersistenceFileMessage(Guid jobId, Guid instanceId, bool create)
        {
            InstanceId = instanceId;
            Create = create;
            JobId = jobId;
        }

        public bool Create { get; }

        /// <summary>
        /// Unlike the other members it is writable after construction, and it starts as
        /// IntPtr.Zero.
        /// </summary>
        public IntPtr FileHandle { get; set; }

        public Guid JobId { get; }

        public Guid InstanceId { get; }
    }

    public class RemovePersistenceFileMessage : ValueMessage<Guid>
    {
        public RemovePersistenceFileMessage(Guid value) : base(value)
        {
        }
    }
}
