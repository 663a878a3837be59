/*
 * Helps handle tasks that wrap HTTP calls. ToApm adapts a Task<object> to the Begin/End pattern:
 * it completes a TaskCompletionSource that carries the caller's state, then invokes the callback.
 * ThrowIfNeeded inspects a finished task, writes its error to Trace, and rethrows unless told to
 * suppress it. Before rethrowing, it turns an HttpOperationException into an
 * OrchestratorException, taking the message from the JSON error body when possible.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using Microsoft.Rest;

namespace UiPath.DocumentUnderstanding.Persistence
{
    using Microsoft.Rest;

    internal static class TaskExtensions
    {
        public const string ResponseContentNotJsonError = "Response content is not JSON.";

        /// <summary>
        /// The TaskCompletionSource is created with state so that its task's AsyncState returns it
        /// to an End method. It is completed before the callback runs, so the callback always
        /// receives a finished task.
        /// </summary>
        public static Task ToApm(this Task<object> task, AsyncCallback callback, object state, CancellationTokenSource cts)
        {
            // Create a TaskCompletionSource to represent the operation
            var tcs = new TaskCompletionSource<object>(state);

            // Invoke Task continuation to set the status
            task.ContinueWith(t =>
                {
                    // Transfer the faulted or cancelled status
                    if (t.IsFaulted && t.Exception != null)
                    {
                        // The inner exceptions are passed rather than the AggregateException
                        // itself, so awaiting the returned task throws the first inner exception
                        // directly.
                        tcs.TrySetException(t.Exception.InnerExceptions);
                    }
                    else if (t.IsCanceled || (cts is { IsCancellationRequested: true }))
                    {
                        // A task that ran to completion is still reported as cancelled when cts
                        // was cancelled, and its result is discarded.
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        // Reading Result here does not block, because the task is known to have
                        // completed without fault or cancellation.
                        tcs.SetResult(task.Result);
                    }

                    // Invoke the async callback, if necessary
                    callback?.Invoke(tcs.Task);
                });

            // Return the TaskCompletionSource representing the async task
            return tcs.Task;
        }

        /// <summary>
        /// The method acts only when the task carries an exception, so it must be called after the
        /// task has finished. A single inner exception is unwrapped; with two or more, the
        /// AggregateException is kept. The error is traced before the suppress check, so suppressed
        /// errors still appear in the trace.
        /// </summary>
        public static void ThrowIfNeeded(this Task task, bool suppressThrowException)
        {
            if (task.Exception != null)
            {
                // ignoring cancelled task
                if (task.IsCanceled)
                {
                    return;
                }
                Exception exp = task.Exception;
                if (task.Exception.InnerExceptions.Count == 1)
                {
                    exp = task.Exception.InnerExceptions[0];
                }
                Trace.TraceError(exp.ToString());
                if (suppressThrowException)
                {
                    return;
                }
                if (exp is HttpOperationException httpOperationException)
                {
                    throw ConvertToOrchestratorException(httpOperationException);
                }
                throw exp;
            }
        }

        /// <summary>
        /// Example: a body {"message":"Not found","errorCode":1002} yields Not found (#1002). With
        /// only an errorCode the message is " (#1002)", because appending to null yields the
        /// appended text. Without an errorCode, details, when present, replaces the message. The
        /// status code is always copied from the response.
        /// </summary>
        private static OrchestratorException ConvertToOrchestratorException(HttpOperationException exception)
        {
            JObject errorResult = null;
            string additionalErrorInfo = null;
            var response = exception.Response;
            string content = response.Content;
            try
            {
                if (!string.IsNullOrEmpty(content))
                {
                    try
                    {
                        // A JSON array or malformed text throws and is traced, leaving errorResult
                        // null; the literal null also leaves it null.
                        errorResult = JsonConvert.DeserializeObject<JObject>(content);
                    }
                    catch
                    {
                        Trace.TraceError(ResponseContentNotJsonError);
                    }
                    if (errorResult != null)
                    {
                        if (errorResult["message"] != null)
                        {
                            additionalErrorInfo = $"{errorResult["message"]}";
                        }

                        if (errorResult["errorCode"] != null)
                        {
                            additionalErrorInfo += $" (#{errorResult["errorCode"]})";
                        }
                        else if (errorResult["details"] != null)
                        {
                            additionalErrorInfo = errorResult["details"].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Failed get the orchestrator error result from error response content, reason: {ex}");
            }

            // When the body gives nothing usable, the HttpOperationException's own message is
            // used.
            return new OrchestratorException(additionalErrorInfo ?? exception.Message, response.StatusCode);
        }
    }
}
