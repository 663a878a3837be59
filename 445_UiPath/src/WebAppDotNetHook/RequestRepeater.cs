/*
 * Runs a driver request in a frame and keeps re-sending it for as long as the reply asks for the
 * request to be forwarded to the same, parent, child or another frame. Each pass of ExecuteScript
 * wraps the input with a per-call index and executes it in the current frame. It then parses the
 * reply for a forward, resolves the target through GetTargetFrame, builds the next request with
 * GetCrossFrameRequest, and repeats. The loop ends on failure, on a reply that is not a forward,
 * on a resolution error, at the forward limit, or at the timeout. Frames that are left behind are
 * disposed, and the current one is disposed on exit.
 */
using UiPath.Code.Shared.BrowserRequests;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using WebAppDotNetHook.Browser;
using WebAppDotNetHook.Messaging;
using WebAppDotNetHook.Messaging.Forwarding;

namespace UiPath.WebAppDotNetHook
{
    internal static class RequestRepeater
    {
        /// <summary>
        /// Cap on forwards to other frames. Same-frame forwards are not counted against it.
        /// </summary>
        private const int s_MaxFwdRetryCount = 100;
        /// <summary>
        /// Incremented once per ExecuteScript call. The value read before the increment tags every
        /// wrapped script sent by that call.
        /// </summary>
        private static int s_requestIdx = 0;


        public static async System.Threading.Tasks.Task<RequestResultRaw> ExecuteScript(IFrame startFrame, string inputJson, TimeSpan? timeoutOpt = null)
        {
            int callFwdCount = 0;
            string messageInput = inputJson;
            int requestIdx = s_requestIdx;
            s_requestIdx++;

            // Without a timeout, timer and timeLeft stay null and ExecuteDriverRequest receives
            // null. The loop can then only end by returning.
            Stopwatch timer = null;
            TimeSpan? timeLeft = null;
            if (timeoutOpt.HasValue)
            {
                timer = Stopwatch.StartNew();
                timeLeft = timeoutOpt;
            }

            RequestResultRaw result = Error(RequestResultCode.Fail);
            IFrame currentFrame = startFrame;

            try
            {
                while (true)
                {
                    // send current frame the request
                    string wrappedScript = CodeGenScripts.WrapRequestInput(messageInput, requestIdx);
                    var frameExecutorResult = await currentFrame.ExecuteDriverRequest(wrappedScript, timeLeft);
                    result = frameExecutorResult.Result;

                    // check success 
                    if (result.Status != RequestResultCode.Success || !(result.Data is string resultString))
                    {
                        return result;
                    }

                    // check CrossFrame error
                    ResponseWithCrossFrameForward crossFrameForwardResponse = TryParseCrossFrameForward(result);
                    // A reply that does not parse as a forward envelope, or has no forward
                    // section, is an ordinary result and is returned as is.
                    if (crossFrameForwardResponse == null)
                    {
                        return result;
                    }

                    CrossFrameForward forward = crossFrameForwardResponse.CrossFrameForward;
                    if (forward == null)
                    {
                        return result;
                    }

                    // extra guard when we forward to another frame, so that we don't cycle forever
                    bool forwardToOtherFrame = forward.Data.ForwardType != CrossFrameForwardType.ToSameFrame;
                    if (forwardToOtherFrame)
                    {
                        callFwdCount++;
                        // Example: forwards 1 to 99 to other frames proceed; on the 100th the
                        // count reaches 100 and the error payload is returned instead.
                        if (callFwdCount >= s_MaxFwdRetryCount)
                        {
                            WebAppLogger.Error($"RequestRepeater exceeded max retry count: callFwdCount={callFwdCount}, s_MaxFwdRetryCount={s_MaxFwdRetryCount}");
                            return SendCrossFrameErrorResponse(crossFrameForwardResponse);
                        }
                    }

                    // a forward to a different frame in one-frame mode is an error
                    if (currentFrame.IsModeSingleFrame && forwardToOtherFrame)
                    {
                        WebAppLogger.Error($"Script requested execution to be redirected to another frame, but the current browserId={currentFrame.Browser.Id} runs in single frame mode");
                        return SendCrossFrameErrorResponse(crossFrameForwardResponse);
                    }

                    // get target frame to manipulate
                    IFrame targetFrame = await GetTargetFrame(currentFrame, forward.Data);
                    if (targetFrame == null)
                    {
                        // Fallback is allowed only for child forwards that permit it. Retagging
                        // the type here makes the next request, built from the same forward data,
                        // report SameFrameFallback to the frame.
                        if (forward.Data.ForwardType == CrossFrameForwardType.ToChildFrame && forward.Data.CanFallbackToSameFrame)
                        {
                            WebAppLogger.Error("Could not find target child frame, falling back to sourceFrame");

                            targetFrame = currentFrame;
                            forward.Data.ForwardType = CrossFrameForwardType.SameFrameFallback;
                        }
                        else
                        {
                            WebAppLogger.Error("Could not forward to target frame");
                            return SendCrossFrameErrorResponse(crossFrameForwardResponse);
                        }
                    }

                    // compute forwarding parameters
                    double targetFrameDriverId = targetFrame.DriverFrameId;
                    RequestWithCrossFrameInput crossFrameScript = GetCrossFrameRequest(crossFrameForwardResponse, frameExecutorResult.FrameId, targetFrameDriverId);
                    if (crossFrameScript == null)
                    {
                        return Error(RequestResultCode.RequestRepeatJsonParseError);
                    }

                    // dispose currentFrame if we move to another frame
                    if (!object.Equals(targetFrame.GetNativeIdentifier(), currentFrame.GetNativeIdentifier()))
                    {
                        currentFrame.Dispose();
                        currentFrame = targetFrame;
                    }

                    // forward the same request on the other frame
                    WebAppLogger.Info($"RequestRepeater will repeat the request in frameId={targetFrameDriverId}.");
                    // The next pass sends this serialized forward request instead of the original
                    // input.
                    JsonTools.ObjectToJson(crossFrameScript, out messageInput);

                    if (timeoutOpt.HasValue)
                    {
                        // The time left is always measured from the start of the call. Example:
                        // with a 5 s timeout and 3.2 s elapsed, the next request gets 1.8 s; at
                        // zero or below, the loop breaks and reports a timeout.
                        timeLeft = timeoutOpt.Value.Subtract(timer.Elapsed);
                        if (timeLeft <= TimeSpan.Zero)
                        {
                            break;
                        }
                    }
                }

                // Only reachable through the timeout break, so timeoutOpt has a value here.
                WebAppLogger.Error($"RequestRepeater exceeded timeout={timeoutOpt.Value.TotalMilliseconds}ms");
                return Error(RequestResultCode.ScriptEvalTimeout);
            }
            finally
            {
                // This method owns startFrame: it is disposed here, or earlier when the loop moves
                // away from it.
                currentFrame.Dispose();
            }
        }

        private static RequestResultRaw Error(RequestResultCode c)
        {
            return new RequestResultRaw(c);
        }

        /// <summary>
        /// Returns the forward's error payload as a Success result, so the error travels inside the
        /// data JSON. When SDK logs are present, the error object is merged with a base response
        /// that holds the logs, and that merged object is returned. If the error text is not a JSON
        /// object or the merge fails, the plain error text is returned instead.
        /// </summary>
        private static RequestResultRaw SendCrossFrameErrorResponse(ResponseWithCrossFrameForward response)
        {
            var error = response.CrossFrameForward.Data;
            var sapSdkLogs = response.SapSdkLogs;

            // make sure we send back the error incapsulated as json in 'data'
            if (sapSdkLogs != null && sapSdkLogs.Length > 0)
            {
                var logResultJo = JsonTools.JObjectFrom(new BaseResponse { SapSdkLogs = sapSdkLogs });

                bool mergedError = JsonTools.JsonTo(error.ErrorResult?.ToString(), out JObject errorJo) &&
                    JsonTools.Merge(logResultJo, errorJo);

                return mergedError
                    ? new RequestResultRaw(RequestResultCode.Success, logResultJo.ToString())
                    : new RequestResultRaw(RequestResultCode.Success, error.ErrorResult?.ToString());
            }

            return new RequestResultRaw(RequestResultCode.Success, error.ErrorResult?.ToString());
        }

        private static ResponseWithCrossFrameForward TryParseCrossFrameForward(RequestResultRaw result)
        {
            // The parse success flag is discarded and only the out value is used. ExecuteScript
            // treats a null value as "not a forward".
            var json = result.Data as string;
            // note: ignore error
            JsonTools.JsonTo(json, out ResponseWithCrossFrameForward crossFrameForwardResponse);
            return crossFrameForwardResponse;
        }

        /// <summary>
        /// Maps a forward type to a frame, returning null on any failure; ExecuteScript turns null
        /// into an error response or the child fallback. Same-frame and fallback types return
        /// sourceFrame itself, so no frame switch happens.
        /// </summary>
        private static async Task<IFrame> GetTargetFrame(IFrame sourceFrame, CrossFrameForwardData forwardData)
        {
            switch (forwardData.ForwardType)
            {
                case CrossFrameForwardType.ToParentFrame:
                    IFrame parentFrame = sourceFrame.GetParent();
                    if (parentFrame == null)
                    {
                        WebAppLogger.Error("Content script requested execution to be forwarded to the parent sourceFrame, yet there was no parent sourceFrame found.");
                        return null;
                    }
                    return parentFrame;

                case CrossFrameForwardType.ToChildFrame:
                    // A child forward needs the child's index in its parent; without it the lookup
                    // is skipped.
                    if (forwardData.TargetFrameId is null || forwardData.TargetFrameId.ChildFrameIndexInParent is null)
                    {
                        WebAppLogger.Error("Could not forward to child sourceFrame");
                        return null;
                    }
                    IFrame targetChildFrame = await GetTargetChildFrame(sourceFrame, forwardData.TargetFrameId.ChildFrameIndexInParent.Value);
                    return targetChildFrame;

                case CrossFrameForwardType.ToTargetFrame:
                    if (forwardData.TargetFrameId is null || forwardData.TargetFrameId.FrameId is null)
                    {
                        WebAppLogger.Error("Could not forward to arbitrary FrameId");
                        return null;
                    }

                    double targetFrameId = forwardData.TargetFrameId.FrameId.Value;
                    // Resolves the driver frame id against the frames known for this browser.
                    IFrame targetFrame = FrameMapping.GetFrameFromId(sourceFrame.Browser, targetFrameId);
                    if (targetFrame == null)
                    {
                        WebAppLogger.Error($"Embedded widget wrapper asked for arbitrary sourceFrame redirection, but no such sourceFrame was found in the mapping/sourceFrame hierarchy." +
                            $" targetFrameId.frameId: {targetFrameId}");
                        return null;
                    }

                    return targetFrame;

                case CrossFrameForwardType.ToSameFrame:
                case CrossFrameForwardType.SameFrameFallback:
                    return sourceFrame;

                default:
                    WebAppLogger.Error($"Unhandled forward.forwardType: {forwardData.ForwardType}");
                    return null;
            }
        }

        /// <summary>
        /// Asks every child frame at once for its index in the parent and returns the first
        /// responder, in completion order, whose index matches. Children that are not returned are
        /// disposed in the finally block; the match is removed from the list first, so the caller
        /// takes ownership of it.
        /// </summary>
        private static async Task<IFrame> GetTargetChildFrame(IFrame sourceFrame, int childFrameIndexInParent)
        {
            var childFrames = sourceFrame.Browser.GetFrames(sourceFrame);
            if (!childFrames.Any())
            {
                WebAppLogger.Error($"Content script requested execution to be forwarded to childFrame: {childFrameIndexInParent}," +
                    $" yet current sourceFrame does not have any child frames.");
                return null;
            }

            WebAppLogger.Info($"sourceFrame.NativeIdentifier: {sourceFrame.GetNativeIdentifier()} , childFrameIdxInParent: {childFrameIndexInParent}, childFrames.Count: {childFrames.Count}");
            try
            {
                var taskList = new List<System.Threading.Tasks.Task<Tuple<int, EmbeddedFrameGetIdxInParentResponse>>>();

                for (int i = 0; i < childFrames.Count; i++)
                {
                    IFrame childFrame = childFrames[i];
                    // For-loop variables are shared across iterations, so the index is copied for
                    // the lambda. Without the copy, every task would report the final value of i.
                    int currentChildFrameIdx = i;

                    Func<Task<Tuple<int, EmbeddedFrameGetIdxInParentResponse>>> childGetIdxTaskFunc
                        = async () =>
                        {
                            var execResult = await childFrame.ExecuteWithType<EmbeddedFrameGetIdxInParentResponse>(CodeGenScripts.FrameGetIdxInParent);
                            var responseData = execResult.Data;

                            return Tuple.Create(currentChildFrameIdx, responseData);
                        };

                    taskList.Add(childGetIdxTaskFunc());
                }

                while (taskList.Count > 0)
                {
                    var task = await System.Threading.Tasks.Task.WhenAny(taskList);
                    // Awaiting the finished task yields its tuple or rethrows its exception. An
                    // exception leaves through the finally block, disposing every child.
                    var result = await task;

                    EmbeddedFrameGetIdxInParentResponse getIdxFromParentResponse = result.Item2;
                    // A null response makes the lifted comparison false, so that child simply does
                    // not match.
                    if (getIdxFromParentResponse?.FrameIdxInParent == childFrameIndexInParent)
                    {
                        int childFrameToReturn = result.Item1;
                        // Item1 still indexes the unmodified list, because childFrames is only
                        // changed right before returning.
                        IFrame child = childFrames[childFrameToReturn];
                        // remove it from the children list so that it's not disposed
                        childFrames.RemoveAt(childFrameToReturn);
                        return child;
                    }

                    // The finished task is dropped so WhenAny never returns it again. Once every
                    // task has answered without a match, the loop exits.
                    int idx = taskList.IndexOf(task);
                    // remove task from the wait list
                    taskList.RemoveAt(idx);                    
                }
            }
            finally
            {
                foreach (IFrame frame in childFrames)
                {
                    frame.Dispose();
                }
            }            

            WebAppLogger.Error($"None of the current children matched childFrameIndexInParent: {childFrameIndexInParent}.");
            return null;
        }

        /// <summary>
        /// Builds the next request from the forward. It keeps the forward type (possibly retagged
        /// as fallback), custom data, request index and SDK logs, and records the frame that
        /// produced the reply as the source. Header id, flags, timeout, tab and custom id are
        /// copied over, and the request is addressed to the target frame's driver id.
        /// </summary>
        private static RequestWithCrossFrameInput GetCrossFrameRequest(ResponseWithCrossFrameForward crossFrameForwardResponse, TargetFrameId currentFrameId, double targetFrameDriverId)
        {
            // make sure to keep the flags in the message for subsequent forwarding
            var forwardInput = crossFrameForwardResponse.CrossFrameForward;

            var crossFrameData = forwardInput.Data;
            var crossFrameHeader = forwardInput.Header;

            var crossFrameInputData = new CrossFrameInputData(
                forwardInput.Data.ForwardType,
                crossFrameData.CustomData,
                currentFrameId,
                crossFrameHeader.RequestIdx,
                crossFrameForwardResponse.SapSdkLogs);

            var result = new RequestWithCrossFrameInput(
                crossFrameInputData,
                crossFrameHeader.Id,
                crossFrameHeader.MetadataFlags,
                crossFrameHeader.Timeout,
                crossFrameHeader.TabId,
                targetFrameDriverId,
                crossFrameHeader.CustomId);

            return result;
        }
    }
}
