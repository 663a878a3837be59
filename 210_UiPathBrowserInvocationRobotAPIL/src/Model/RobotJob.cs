/*
 * Tracks one robot job's lifecycle state, its final output or exception, and a queue of status
 * messages. State starts as Executing and moves to Closed, Canceled or Faulted through the
 * matching method. Status strings pile up through SetStatus until ReadStatus takes them all and
 * swaps in an empty queue, so a message that has been read is not returned again.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Activities;
using System;
using UiPath.Robot.Api;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.Model
{
    public class RobotJob : Job
    {
        public ConcurrentQueue<string> Status { get; private set; }
        public ActivityInstanceState State { get; private set; }
        public JobOutput Output { get; private set; }
        public Exception Error { get; private set; }

        /// <summary>
        /// Guards enqueueing against the queue swap in ReadStatus, so no status added between
        /// ToArray and the replacement is lost.
        /// </summary>
        private readonly object statusQueueLock = new object();

        public RobotJob(ProcessInfo process, IDictionary<string, object> arguments = null) : base(process)
        {
            State = ActivityInstanceState.Executing;
            InputArguments = arguments;
            Status = new ConcurrentQueue<string>();
        }

        public void Completed(JobOutput output)
        {
            Output = output;
            State = ActivityInstanceState.Closed;
        }

        public void Canceled()
        {
            State = ActivityInstanceState.Canceled;
        }

        public void Errored(Exception e)
        {
            Error = e;
            State = ActivityInstanceState.Faulted;
        }

        public void SetStatus(string status)
        {
            lock(statusQueueLock)
            {
                Status.Enqueue(status);
            }
        }

        public string[] ReadStatus()
        {
            // An empty array rather than null when nothing is queued, so callers always get
            // something to serialize.
            string[] statusQueue = new string[0];

            if (!Status.IsEmpty)
            {
                //Lock the queue while we are reading to ensure integrity during traffic overload
                lock (statusQueueLock)
                {
                    statusQueue = Status.ToArray();
                    ClearStatus();
                }
            }

            return statusQueue;
        }

        private void ClearStatus()
        {
            // Replaces the queue instead of dequeuing item by item; the caller must already hold
            // statusQueueLock.
            Status = new ConcurrentQueue<string>();
        }

    }
}
