/*
 * Sends one JSON POST to a queue service and hands the reply text to a subclass. BeginExecute
 * reads the service URL and robot id from a dictionary extension, builds a client and a body from
 * CreateMessageContent, and turns the request task into the IAsyncResult the workflow runtime
 * expects. EndExecute then checks the status, reads the body and passes it to ProcessResponse. Any
 * failure calls OnError first, and the error is dropped when the activity's own cancellation was
 * requested. Subclasses supply ODataPath and the three hooks.
 */
using System;
using System.Activities;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Core.Activities.Properties;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Text;
using System.Net.Http;
using System.Collections.Generic;
using System.Net.Http.Headers;

namespace UiPath.Core.Activities
{
    // Part 452 (same assembly) has a UiPath.Core.Resources namespace, which would hide this class.
    using Resources = UiPath.Core.Activities.Properties.Resources;
    public abstract class BaseQueueActivity : AsyncNativeActivity
    {
        /// <summary>
        /// Key of the service URL in the extension dictionary; without it BeginExecute throws
        /// before any request is made.
        /// </summary>
        private const string QueuesSvcUrl = "QueuesSvcUrl";
        /// <summary>
        /// Set by subclasses and appended as-is to the service URL with its trailing slashes
        /// removed.
        /// </summary>
        protected string ODataPath;

        [Category("Common")]
        public InArgument<int> TimeoutMS { get; set; }

        protected override IAsyncResult BeginExecute(NativeActivityContext context, AsyncCallback callback, object state)
        {
            // The host must register this dictionary, and it needs a "RobotId" entry as well, or
            // the indexer below throws.
            Dictionary<string, object> extension = context.GetExtension<Dictionary<string, object>>();
            if (!extension.ContainsKey(QueuesSvcUrl))
                throw new Exception(Resources.ServiceError);
            string svcUrl = extension[QueuesSvcUrl].ToString().TrimEnd('/');
            string robotId = extension["RobotId"].ToString();
            // A TimeoutMS of zero or less falls back to the factory default of 30000 ms. The robot
            // id becomes the authorization key.
            HttpClient httpClient = HttpClientFactory.Create(TimeoutMS.Get(context), robotId);
            httpClient.DefaultRequestHeaders.Accept.Add(MediaTypeWithQualityHeaderValue.Parse(Resources.MediaType));
            StringContent content = new StringContent(CreateMessageContent(context, robotId).ToString(), Encoding.UTF8, Resources.MediaType);
            // The state is passed on so the returned task carries it as AsyncState, as the async
            // pattern requires.
            TaskCompletionSource<HttpResponseMessage> tcs = new TaskCompletionSource<HttpResponseMessage>(state);
            CancellationTokenSource cts = CancellationToken.Get(context);
            httpClient.PostAsync(svcUrl + ODataPath, content, cts.Token).ContinueWith((t) =>
            {
                if (t.IsFaulted)
                {
                    // The task's AggregateException is unwrapped, so EndExecute sees the first
                    // inner error.
                    tcs.TrySetException(t.Exception.InnerException);
                }
                else if (t.IsCanceled)
                {
                    // A cancelled request comes either from this activity's token or from
                    // HttpClient.Timeout expiring. Checking the activity's own source tells the
                    // two apart, and a timeout is reported as TimeoutException.
                    if (cts.IsCancellationRequested)
                        tcs.TrySetCanceled();
                    else
                        tcs.TrySetException(new TimeoutException());
                }
                else
                {
                    tcs.TrySetResult(t.Result);
                }

                // The callback runs only after tcs is completed, so EndExecute always reads a
                // finished task.
                callback?.Invoke(tcs.Task);
            });
            return tcs.Task;
        }

        protected override void EndExecute(NativeActivityContext context, IAsyncResult result)
        {
            try
            {
                // Reading Result on a faulted or cancelled task throws an AggregateException,
                // which the general catch below handles.
                HttpResponseMessage response = ((Task<HttpResponseMessage>)result).Result;
                response.OrchestratorEnsureStatusCode();

                string content = response.Content.ReadAsStringAsync().Result;
                ProcessResponse(context, content);
            }
            catch (OrchestratorHttpException)
            {
                // OnError runs before the cancellation check, so subclass cleanup happens even
                // when the error is then dropped and the activity ends normally.
                OnError(context);
                if (CancellationToken.Get(context).IsCancellationRequested)
                    return;
                throw;
            }
            catch (Exception ex)
            {
                OnError(context);
                if (CancellationToken.Get(context).IsCancellationRequested)
                    return;
                // Only the innermost message survives. The original type and stack trace are
                // replaced by a plain Exception.
                throw new Exception(ex.GetBaseException().Message);
            }
        }

        /// <summary>
        /// The returned JSON is serialized as the UTF-8 request body.
        /// </summary>
        protected abstract JObject CreateMessageContent(NativeActivityContext context, string robotId);
        protected abstract void ProcessResponse(NativeActivityContext context, string responseContent);
        protected abstract void OnError(NativeActivityContext context);
    }
}
