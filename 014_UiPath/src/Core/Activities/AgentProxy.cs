/*
 * Starts a job through a duplex service proxy and reports when it finishes through the
 * InvokeCompleted event. StartJob stores the job id and starts a background task. That task calls
 * QueryJob every 300 ms until the status has a CompletedResult, then deserializes that JSON into
 * InvokeCompletedArgs and raises the event. Cancel and QueryJob use the stored id, so they act on
 * the job started last.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Shared;
using System.Diagnostics;

namespace UiPath.Core.Activities
{
    public class AgentProxy
    {
        private UiPathDuplexProxy _proxy;
        /// <summary>
        /// StartJob sets this, and both the polling task and Cancel read it. Before any StartJob it
        /// is Guid.Empty.
        /// </summary>
        private Guid _jobId;
        public event EventHandler<InvokeCompletedArgs> InvokeCompleted;

        internal AgentProxy()
        {
            _proxy = ServiceFactory.Instance.GetDuplexProxy();
        }

        public void StartJob(JobModel job)
        {            
            _jobId = _proxy.StartJob(job);
            Task.Factory.StartNew(() => WaitForJobCompleted());            
        }

        private void WaitForJobCompleted()
        {        
            try
            {
                JobStatus status = QueryJob(_jobId.ToString());
                // The loop has no upper bound. It ends only when CompletedResult is non-null or
                // QueryJob throws.
                while (status.CompletedResult == null)
                {
                    System.Threading.Thread.Sleep(300);
                    status = QueryJob(_jobId.ToString());
                }

                InvokeCompleted?.Invoke(this, JsonParser.DeserializeObject<InvokeCompletedArgs>(status.CompletedResult));
            }
            catch(Exception ex)
            {
                Trace.TraceWarning(ex.ToString());
            }
        }

        public JobStatus QueryJob(string jobId)
        {
            return _proxy.QueryJob(jobId);
        }

        /// <summary>
        /// Writes the object's JSON into a memory stream and rewinds it so a reader starts at the
        /// first byte. Null input returns null.
        /// </summary>
        private Stream SerializeObjectToStream(object objValue)
        {
            if (objValue == null)
                return null;

            var stream = new MemoryStream();
            var streamWriter = new StreamWriter(stream);
            streamWriter.Write(JsonParser.SerializeObject(objValue));
            streamWriter.Flush();
            stream.Position = 0;

            return stream;
        }

        public void Cancel()
        {
            _proxy.CancelJob(_jobId.ToString());
        }
    }
}
